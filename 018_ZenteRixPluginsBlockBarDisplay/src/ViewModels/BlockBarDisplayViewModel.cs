/*
 * Block bar display view model that turns property changes and session and parameter events into
 * work items on its work queue; the processors behind those work IDs come from
 * BlockBarDisplayController, created in the constructor and wired in OnRegisterProcessors. Session
 * service and parameter set provider events are attached only while ShouldRetrieveData is true,
 * and each parameter controller added through the provider also gets its own colour, limit and
 * disposal handlers. OnInitialised pushes every current display setting to the controller, and
 * later setters enqueue only their own change. Disposal cancels the queues, detaches events, then
 * disposes the key handling service and controller before base cleanup.
 */
using System;
using System.ComponentModel;
using Autofac;
using ZenteRix.Plugins.BlockBarDisplay.ViewModels;
using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.BlockBarDisplay.Controllers;
using ZenteRix.Plugins.BlockBarDisplay.Input;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.BlockBarDisplay.ViewModels
{
    internal sealed class BlockBarDisplayViewModel : WorkQueueUpdateableViewModelBase, IBlockBarDisplayViewModel
    {
        /// <summary>
        /// Passed to SetMaximumNumberOfParameters in the constructor, so the base view model limits
        /// this display to one parameter.
        /// </summary>
        private const int MaximumNumberOfParameters = 1;
        /// <summary>
        /// Created per instance from InstanceIdentifier and disposed in OnDisposeManagedResources.
        /// </summary>
        private readonly IKeyHandlingService keyHandlingService;
        private readonly BlockBarDisplayController controller;
        private readonly ISessionService sessionService;
        /// <summary>
        /// Backing field for BarControl; the setter also hands each assigned control to the
        /// controller through the work queue.
        /// </summary>
        private IBlockBarControl barControl;
        /// <summary>
        /// Shared by WPF collection synchronisation and InitialiseContextMenu so the context menu
        /// collection is never read and rebuilt at the same time.
        /// </summary>
        private readonly object contextMenuItemsLock = new object();

        public BlockBarDisplayViewModel(IComponentResolver componentResolver)
            : base(componentResolver)
        {
            sessionService = componentResolver.Resolve<ISessionService>();
            SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            // instantiate and retain a key handling service.
            IKeyHandlingServiceFactory keyHandlingServiceFactory = componentResolver.Resolve<IKeyHandlingServiceFactory>();
            // Must run before RegisterApplicationHotKeys below, which registers its handler on
            // this service.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            // initialise context menu items
            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();
            // Lets WPF bindings read ContextMenuItems from other threads, provided every writer
            // takes contextMenuItemsLock as InitialiseContextMenu does.
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);

            RegisterApplicationHotKeys();

            // The controller receives the work throttler factory, the parameter properties
            // controller and this view model's ParameterSetProvider.
            controller = new BlockBarDisplayController(componentResolver.Resolve<IWorkThrottlerFactory>(),
                componentResolver.Resolve<IParameterPropertiesController>(), ParameterSetProvider);
        }

        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems
        {
            get;
        }

        public Enumerations.DisplayOrientations DisplayOrientation
        {
            get { return GetPropertyValue(Enumerations.DisplayOrientations.Vertical); }
            set
            {
                // Enqueues the orientation change only when the value differs and SetPropertyValue
                // reports that it stored it.
                if (DisplayOrientation != value && SetPropertyValue(DisplayOrientation, value))
                {
                    WorkQueue.Enqueue(BlockBarDisplayController.DisplayOrientationChangedWorkId, value);
                }
            }
        }

        public void UpdateParametersFromDropEvent(IEnumerable<ParameterSetModel> parameterIdentifiers)
        {
            // Delegates to the AddParameters extension, passing the session service, the current
            // composite session container and this display's parameter set provider.
            parameterIdentifiers.AddParameters(SessionService, CompositeSessionContainerController, ParameterSetProvider);
        }

        /// <summary>
        /// Attached to PropertyChanged in OnInitialised; only a BackgroundColor change is
        /// forwarded, because the BackgroundColor setter itself enqueues nothing.
        /// </summary>
        private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BackgroundColor))
            {
                WorkQueue.Enqueue(BlockBarDisplayController.ParameterControllerColorChangedWorkId, BackgroundColor);
            }
        }

        protected override void OnRegisterProcessors()
        {
            // Registers the controller's processors on this view model's work queue so the work
            // IDs enqueued elsewhere have handlers.
            controller.CreateProcessors(WorkQueue);
        }

        /// <summary>
        /// Keeps the event subscriptions in step with ShouldRetrieveData, then tells the controller
        /// the new value.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
            }
            else
            {
                UnsubscribeFromEvents();
            }

            // Unlike the other enqueue calls, this one tolerates a null WorkQueue and then skips
            // the notification.
            WorkQueue?.Enqueue(BlockBarDisplayController.NotifyShouldRetrieveDataChangedWorkId, ShouldRetrieveData);
        }

        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();
            // Passes the new container controller so the controller works against the current
            // composite session.
            WorkQueue.Enqueue(BlockBarDisplayController.CompositeSessionContainerChangedWorkId, CompositeSessionContainerController);
        }

        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);
            // A data point change only asks for a display update; no arguments are sent.
            WorkQueue.Enqueue(BlockBarDisplayController.RequestDisplayUpdateWorkId);
        }

        /// <summary>
        /// Data range changes queue no work, and the base implementation is not called.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
            // not implemented.
        }

        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            base.OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);
            // A parameter set controller's data source change is treated like a data point change
            // and requests a display update.
            WorkQueue.Enqueue(BlockBarDisplayController.RequestDisplayUpdateWorkId);
        }

        /// <summary>
        /// Retrieves the context menu items for the display. Inheritors should call the base class version on their result.
        /// </summary>
        /// <returns>A list of context menu item view models.</returns>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            // Keyboard shortcut items come first, then the base class items, so the shortcuts head
            // the menu.
            List<IContextMenuItemViewModel> ret = new List<IContextMenuItemViewModel>();

            // add keyboard shortcuts.
            ret.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));

            ret.AddRange(base.GetContextMenuItemsForDisplay());

            return ret;
        }

        public void InitialiseContextMenu()
        {
            lock (contextMenuItemsLock)
            {
                // The whole menu is rebuilt under the lock; each call replaces the previous items
                // rather than appending.
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
            }
        }

        /// <summary>
        /// Legacy stored colour, read only by the BackgroundColor getter to migrate it.
        /// </summary>
        private System.Windows.Media.Color DisplayBackgroundColor
        {
            get { return GetPropertyValue<System.Windows.Media.Color>(); }
        }

        public override AtlasColor BackgroundColor
        {
            get
            {
                // read out the existing background color property from the script object.
                // this will be removed from the script object in time.
                var backgroundColor = DisplayBackgroundColor;

                // A non-default legacy colour is moved once: the old value is removed from the
                // model, then assigned through the setter, and the assignment expression's value
                // is returned.
                if (backgroundColor != default)
                {
                    Model.RemoveValue("DisplayBackgroundColor");
                    return BackgroundColor = backgroundColor.ToAtlasColor();
                }

                // With no legacy colour stored, the display falls back to black.
                return GetPropertyValue(AtlasColors.Black);
            }
            set
            {
                // No work is enqueued here; the controller learns of the change through
                // UpdatePropertyRelatedItems when PropertyChanged reports BackgroundColor.
                SetPropertyValue(BackgroundColor, value);
            }
        }

        public bool DisplayParameterUseGradientColour
        {
            get { return GetPropertyValue(true); }
            set
            {
                // The comparison guards the enqueue; the work item is sent whenever the value
                // differs, regardless of SetPropertyValue's result.
                if (DisplayParameterUseGradientColour != value)
                {
                    SetPropertyValue(value);
                    WorkQueue.Enqueue(BlockBarDisplayController.GradientColourChangedWorkId, value);
                }
            }
        }

        public bool DisplayParameterUseConditionalColouring
        {
            get { return GetPropertyValue(true); }
            set
            {
                // Same pattern as the gradient flag: compare, store, then send the new flag to the
                // controller.
                if (DisplayParameterUseConditionalColouring != value)
                {
                    SetPropertyValue(value);
                    WorkQueue.Enqueue(BlockBarDisplayController.ConditionalColouringChangedWorkId, value);
                }
            }
        }

        public IBlockBarControl BarControl
        {
            get
            {
                return barControl;
            }

            set
            {
                // No equality check, so assigning the same control again still enqueues
                // SetBarControlWorkId.
                barControl = value;
                WorkQueue.Enqueue(BlockBarDisplayController.SetBarControlWorkId, barControl);
            }
        }

        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // Defaults to 30 Hz; the controller is told only when SetPropertyValue reports that it
            // stored a new rate.
            get { return GetPropertyValue(AutoDataRefreshRatesHz.Hz_30); }
            set
            {
                if (SetPropertyValue(AutoDataRefreshRateHz, value))
                {
                    WorkQueue.Enqueue(BlockBarDisplayController.UpdateFrequencyHertzWorkId, value);
                }
            }
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();

            // Subscriptions are made only if data retrieval is already on; otherwise
            // NotifyShouldRetrieveDataChanged attaches them later.
            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
            }

            // Attached whatever ShouldRetrieveData is at initialisation, so background colour
            // changes are forwarded also after data retrieval is switched on later.
            PropertyChanged += UpdatePropertyRelatedItems;

            // Pushes every current setting in turn so the controller starts with the full state,
            // in the same form the individual setters use later.
            WorkQueue.Enqueue(BlockBarDisplayController.UpdateFrequencyHertzWorkId, AutoDataRefreshRateHz);
            WorkQueue.Enqueue(BlockBarDisplayController.DisplayOrientationChangedWorkId, DisplayOrientation);
            WorkQueue.Enqueue(BlockBarDisplayController.ParameterControllerColorChangedWorkId, BackgroundColor);
            WorkQueue.Enqueue(BlockBarDisplayController.GradientColourChangedWorkId, DisplayParameterUseGradientColour);
            WorkQueue.Enqueue(BlockBarDisplayController.ConditionalColouringChangedWorkId, DisplayParameterUseConditionalColouring);
            // The zero value work item always carries the pair (use flag, zero value), e.g.
            // (false, 0) with both at their defaults.
            WorkQueue.Enqueue(BlockBarDisplayController.ZeroValueChangedWorkId, DisplayParameterUseZeroValue, DisplayParameterZeroValue);
        }

        public double DisplayParameterZeroValue
        {
            get { return GetPropertyValue(0d); }
            set
            {
                // Sends the current use flag with the new value so the controller always receives
                // both halves of the pair.
                if (DisplayParameterZeroValue != value)
                {
                    SetPropertyValue(value);
                    WorkQueue.Enqueue(BlockBarDisplayController.ZeroValueChangedWorkId, DisplayParameterUseZeroValue, value);
                }
            }
        }

        public bool DisplayParameterUseZeroValue
        {
            get { return GetPropertyValue(false); }
            set
            {
                if (DisplayParameterUseZeroValue != value)
                {
                    SetPropertyValue(value);
                    // Turning the zero value on or off first queues a data refresh, then the new
                    // (flag, value) pair.
                    WorkQueue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);
                    WorkQueue.Enqueue(BlockBarDisplayController.ZeroValueChangedWorkId, value, DisplayParameterZeroValue);
                }
            }
        }

        private void HandleParameterControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            // A parameter's colour change enqueues the colour work item without an argument,
            // unlike the calls that pass BackgroundColor.
            WorkQueue.Enqueue(BlockBarDisplayController.ParameterControllerColorChangedWorkId);
        }

        private void HandleParameterControllerConditionalLimitsChanged(object sender, ValueChangedEventArgs<double> e)
        {
            // Any change to critical, display or warning minimum or maximum goes through
            // RefreshDisplayData, which queues a data refresh.
            RefreshDisplayData();
        }

        private void HandleParameterControllerConditionalLimitsShownChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            // Showing or hiding warning or critical limits also just queues a data refresh.
            WorkQueue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);
        }

        private void HandleParameterControllerDisposed(object sender, EventArgs e)
        {
            // The sender is cast to IParameterController, so this handler expects to be attached
            // only to parameter controllers.
            IParameterController parameterController = (IParameterController)sender;
            parameterController.CriticalMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.CriticalMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.DisplayMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.DisplayMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            // The handler detaches itself last, so a disposing controller keeps no reference to
            // this view model through this event.
            parameterController.Disposed -= HandleParameterControllerDisposed;

        }

        /// <summary>
        /// When the order of the DisplayIndexes are refreshed, they need to be refreshed in this view as well.
        /// </summary>
        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
        {
            // Display index changes re-run the data refresh so the bars follow the new order.
            WorkQueue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);
        }

        /// <summary>
        /// Attached both to AllParameterSetControllersSyncedToSession and to
        /// ParameterSetControllerSyncedToSession, so either sync event queues a data refresh.
        /// </summary>
        private void HandleParameterSetProviderAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            WorkQueue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);
        }

        private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
        {
            // The sender is cast to IParameterSetProvider, the type this handler is attached to in
            // SubscribeToEvents.
            IParameterSetProvider parameterSetProvider = (IParameterSetProvider)sender;
            parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;

        }

        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            // Each newly added controller gets colour, limit, limit visibility and disposal
            // handlers before the controller itself is queued, so changes that follow already
            // reach this view model.
            IParameterController parameterController = e.Parameter;
            parameterController.ColorChanged += HandleParameterControllerColorChanged;
            parameterController.CriticalMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.CriticalMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.DisplayMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.DisplayMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameterController.ShowWarningLimitsChanged += HandleParameterControllerConditionalLimitsShownChanged;
            parameterController.ShowCriticalLimitsChanged += HandleParameterControllerConditionalLimitsShownChanged;
            parameterController.Disposed += HandleParameterControllerDisposed;

            WorkQueue.Enqueue(BlockBarDisplayController.ParameterSetProviderParameterControllerAddedWorkId, parameterController);
        }

        private void HandleParameterSetProviderParameterControllerCleared(object sender, ParameterControllerEventArgs e)
        {
            // Clearing the provider's controllers queues no argument; the controller handles the
            // clear itself.
            WorkQueue.Enqueue(BlockBarDisplayController.ParameterSetProviderParameterControllerClearedWorkId);
        }

        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            // Mirrors the add handler, detaching every per-controller handler before queuing a
            // data refresh for the remaining parameters.
            IParameterController parameterController = e.Parameter;
            parameterController.ColorChanged -= HandleParameterControllerColorChanged;
            parameterController.CriticalMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.CriticalMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.DisplayMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.DisplayMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.WarningMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameterController.ShowWarningLimitsChanged -= HandleParameterControllerConditionalLimitsShownChanged;
            parameterController.ShowCriticalLimitsChanged -= HandleParameterControllerConditionalLimitsShownChanged;
            parameterController.Disposed -= HandleParameterControllerDisposed;

            WorkQueue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);
        }

        private void HandleSessionServiceCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            // A change in a composite session's parameters requests a display update.
            WorkQueue.Enqueue(BlockBarDisplayController.RequestDisplayUpdateWorkId);
        }

        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            // Unloading a composite session is forwarded without the event arguments.
            WorkQueue.Enqueue(BlockBarDisplayController.SessionServiceCompositeSessionUnloadedworkId);
        }

        /// <summary>
        /// Called from OnInitialised and from NotifyShouldRetrieveDataChanged when
        /// ShouldRetrieveData becomes true; UnsubscribeFromEvents detaches the same set of
        /// handlers.
        /// </summary>
        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionParametersChanged += HandleSessionServiceCompositeSessionParametersChanged;
            ParameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
            ParameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerCleared += HandleParameterSetProviderParameterControllerCleared;
            ParameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.AllParameterSetControllersSyncedToSession += HandleParameterSetProviderAllParameterSetControllersSyncedToSession;
            ParameterSetProvider.ParameterSetControllerSyncedToSession += HandleParameterSetProviderAllParameterSetControllersSyncedToSession;
        }

        /// <summary>
        /// Called when ShouldRetrieveData becomes false and during disposal.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionParametersChanged -= HandleSessionServiceCompositeSessionParametersChanged;
            ParameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            ParameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;
            ParameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleParameterSetProviderAllParameterSetControllersSyncedToSession;
            ParameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetProviderAllParameterSetControllersSyncedToSession;
        }

        /// <summary>
        /// Public entry point also used by the limit change handler; it queues the refresh rather
        /// than running it on the caller's thread.
        /// </summary>
        public void RefreshDisplayData()
        {
            WorkQueue.Enqueue(BlockBarDisplayController.RefreshDisplayDataWorkId);
        }

        public void ShowParameterProperties()
        {
            // Passes the current composite session container and this display's parameter
            // properties view name to the controller.
            WorkQueue.Enqueue(BlockBarDisplayController.ShowParameterPropertiesWorkId, CompositeSessionContainerController, ParameterPropertiesViewName);
        }

        public override string DisplayPropertiesViewName
        {
            get
            {
                // Both view names come from the plugin's resources and are used when showing the
                // properties views.
                return Properties.Resources.DisplayPropertiesViewName;
            }
        }

        public override string ParameterPropertiesViewName
        {
            get
            {
                return Properties.Resources.ParameterPropertiesViewName;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // cancel all work queues.
            CancelWorkQueues(true);

            // unsubscribe from model events.
            UnsubscribeFromEvents();

            // dispose of the key handling service.
            keyHandlingService.Dispose();
            // Queues are cancelled and events detached before the controller is disposed; base
            // cleanup runs last.
            controller.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Fixed key identifying this display type to the base view model.
        /// </summary>
        public override string Key => "BlockBarDisplay";

        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // Ignores key input aimed at another view model instance, so only the matching display
            // opens its properties.
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                // Opens this display's properties view at the Advanced property level.
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Advanced);
            }
        }

        private void RegisterApplicationHotKeys()
        {
            // Binds the ShowDisplayProperties input command to LaunchDisplayProperties on this
            // instance's key handling service.
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties, false);
        }
    }
}
