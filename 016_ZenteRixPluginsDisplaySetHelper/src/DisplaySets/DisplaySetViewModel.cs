/*
 * Presents one display set to WPF by mirroring its parameter controllers into an observable
 * collection. That collection is rebuilt on the dispatcher whenever the display set reports a
 * parameter added or removed, or a change in array length. Drag and drop either reorders a
 * parameter already in the set or hands dragged parameter sets to the parameter-set provider
 * cached for the active display's scope. Two commands act on a selected list of parameters, and
 * disposal unhooks the three display-set events hooked in the constructor.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    using System;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using JetBrains.Annotations;
    using ZenteRix.Api;
    using ZenteRix.Api.Core;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.System;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Api.Model;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.ParameterProperties;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
    using ZenteRix.Platform.Presentation.Wpf;

    internal sealed class DisplaySetViewModel : DisposableBase, IDisplaySetViewModel
    {
        #region Member Variables
        /// <summary>
        /// Lock registered with WPF, through collection synchronization, for access to Parameters.
        /// </summary>
        private readonly object parametersLock = new object();

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IDisplaySetProvider displaySetProvider;
        private readonly ILogger logger;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        #endregion
        #region Public Properties
        /// <summary>
        ///     The data types supported as drop objects.
        /// </summary>
        public Type[] DataTypes
        {
            // Returns one shared static array, so callers must not modify it.
            get => SupportedDragDropTypes;
        }

        /// <summary>
        ///     The <see cref="IDisplaySet" /> being encapsulated by this DisplaySetViewModel.
        /// </summary>
        public IDisplaySet DisplaySet { get; }

        /// <summary>
        ///     The collection of parameters (names)
        /// </summary>
        public DeferredNotificationObservableCollection<IParameterController> Parameters { get; }

        /// <summary>
        ///     The remove parameters command.
        /// </summary>
        public ICommand RemoveParametersCommand { get; }

        /// <summary>
        ///     The show parameter properties command.
        /// </summary>
        public ICommand ShowParameterPropertiesCommand { get; }
        #endregion
        #region Constructor
        public DisplaySetViewModel(IDisplaySet displaySet, IDisplaySetProvider displaySetProvider, IActiveDisplayManager activeDisplayManager, IParameterSetProviderCacheService parameterSetProviderCacheService, IParameterPropertiesController parameterPropertiesController, ILogger logger, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.logger = logger;
            this.activeDisplayManager = activeDisplayManager;
            this.displaySetProvider = displaySetProvider;
            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
            this.parameterPropertiesController = parameterPropertiesController;
            this.schedulerProvider = schedulerProvider;

            DisplaySet = displaySet;

            // Seeded from the current controllers so the view has content before any display-set
            // event fires.
            Parameters = new DeferredNotificationObservableCollection<IParameterController>(displaySet.ParameterControllers);
            BindingOperations.EnableCollectionSynchronization(Parameters, parametersLock);

            RemoveParametersCommand = new DelegateCommand<object>(ExecuteRemoveParametersCommand);
            ShowParameterPropertiesCommand = new DelegateCommand<object>(ExecuteShowParameterPropertiesCommand);
            // Hooked last, after Parameters exists, since each handler refreshes that collection.
            SubscribeToEvents();
        }
        #endregion

        #region Implementation of IDroppable
        public void RefreshParameters()
        {
            // Runs later on the dispatcher and replaces the whole collection with the controllers
            // the display set holds at that moment; each event queues a full rebuild.
            schedulerProvider.Dispatcher.Schedule(() => Parameters.ClearAndAddRange(DisplaySet.ParameterControllers));
        }

        public bool Drop(object data, IDropTarget dropTarget, bool removeDragSource)
        {
            // A single controller means a move inside this set; false is returned after
            // reordering, even when nothing moved.
            if (data is IParameterController targetParameter)
            {
                ReorderParameters(targetParameter, dropTarget);
                return false;
            }

            if (data is DraggedParameters draggedEntities)
            {
                var parameterSetProvider = GetParameterSetProvider();

                if (parameterSetProvider is null)
                {
                    return false;
                }

                // The drop position is stored on the display set before the sets are added.
                DisplaySet.TargetIndex = dropTarget.TargetIndex;
                parameterSetProvider.AddParameterSets(draggedEntities.ParameterSetModels);
                // True only when the dragged sets reached a provider; any other data type returns
                // false.
                return true;
            }

            return false;
        }
        #endregion
        #region Public Methods
        public void AddParameter(IParameterController parameterController)
        {
            DisplaySet.AddParameter(parameterController);
        }

        public int ParameterPosition(IParameterController parameterController)
        {
            // -1 when the controller is not in the collection.
            return Parameters?.IndexOf(parameterController) ?? -1;
        }

        /// <summary>
        /// Substitutes the parameter, then removes the display set from its provider if that left
        /// it with no parameters. It then passes the remaining non-null controllers to the active
        /// scope's provider to refresh links. Without an active provider, the link refresh is
        /// skipped after a logged warning.
        /// </summary>
        public void SubstituteParameter(IParameterController parameterToRemove, IParameterController parameterToAdd)
        {
            DisplaySet.SubstituteParameter(parameterToRemove, parameterToAdd);

            RemoveEmptyDisplaySet();

            var parameterSetProvider = GetParameterSetProvider();

            var filteredParameterControllers = DisplaySet.ParameterControllers.Where(pc => pc != null);
            parameterSetProvider?.RefreshLinkParameters(DisplaySet.InstanceIdentifier, filteredParameterControllers);
        }
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
        }
        #endregion
        #region Command handlers
        private void ExecuteRemoveParametersCommand(object payLoad)
        {
            if (GetSelectedParameterControllers(payLoad) is { } parameterControllers)
            {
                displaySetProvider.RemoveParameterControllers(parameterControllers);
            }
        }

        private void ExecuteShowParameterPropertiesCommand(object payLoad)
        {
            if (GetSelectedParameterControllers(payLoad) is { } parameterControllers)
            {
                // Opens the properties at reporting level, in the view named by the string passed
                // here.
                parameterPropertiesController.ShowParameterProperties(parameterControllers, PropertyLevel.Reporting, "DefaultParameterPropertiesView");
            }
        }

        /// <summary>
        /// Resolves in two steps, first the active display scope and then its cached provider,
        /// logging a warning and returning null if either is missing.
        /// </summary>
        private IParameterSetProvider? GetParameterSetProvider()
        {
            var scopeIdentity = activeDisplayManager.GetActiveDisplayScopeIdentity();

            if (scopeIdentity is null)
            {
                logger.Warning("Unable to find an active ScopeIdentity.");
                return null;
            }

            var parameterSetProvider = parameterSetProviderCacheService.GetCachedParameterSetProvider(scopeIdentity);

            if (parameterSetProvider is null)
            {
                logger.Warning("Unable to find Parameter Set Provider associated with the active scope identity.");
                return null;
            }

            return parameterSetProvider;
        }

        /// <summary>
        /// Copies a non-empty IList payload into a new list, so later selection changes do not
        /// alter it. Any other payload, or an empty list, gives null and the commands do nothing.
        /// Cast throws if an item is not a parameter controller.
        /// </summary>
        private static System.Collections.Generic.IList<IParameterController>? GetSelectedParameterControllers(object parameters)
        {
            return parameters is System.Collections.IList list && list.Count > 0 ? list.Cast<IParameterController>().ToList() : null;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// All three handlers ignore their arguments and queue a full refresh.
        /// </summary>
        private void HandleParameterAdded(object sender, ParameterControllerEventArgs e)
        {
            RefreshParameters();
        }

        private void HandleParameterArrayLengthChanged(object sender, EventArgs e)
        {
            RefreshParameters();
        }

        private void HandleParameterRemoved(object sender, IdentifierEventArgs<Guid> e)
        {
            RefreshParameters();
        }
        #endregion
        #region Private Helper Methods
        private void RemoveEmptyDisplaySet()
        {
            // A set left with zero parameters is removed from its provider; a set with one or more
            // is kept.
            if (DisplaySet.ParameterCount > 0)
            {
                return;
            }
            displaySetProvider.RemoveDisplaySet(DisplaySet);
        }

        private void ReorderParameters(IParameterController targetParameter, IDropTarget dropTarget)
        {
            if (targetParameter == null)
            {
                return;
            }

            var targetIndex = dropTarget.TargetIndex;
            // Valid targets are 0 to Length - 1; with three slots, a drop at index 3 or -1 is
            // ignored.
            if (targetIndex < 0 || targetIndex > DisplaySet.ParameterControllers.Length - 1)
            {
                return;
            }

            // The source slot is found by instance identifier, skipping null slots; -1 means the
            // dragged controller is not in this set.
            var sourceIndex = -1;
            for (var i = 0; i < DisplaySet.ParameterControllers.Length; i++)
            {
                var parameterController = DisplaySet.ParameterControllers[i];
                if (parameterController != null && parameterController.InstanceIdentifier == targetParameter.InstanceIdentifier)
                {
                    sourceIndex = i;
                    break;
                }
            }

            if (targetIndex == sourceIndex || sourceIndex == -1)
            {
                // Nothing to do here!
                return;
            }
            
            // The provider is resolved before swapping, so without one the display set is left
            // unchanged.
            var parameterSetProvider = GetParameterSetProvider();
            if (parameterSetProvider is null)
            {
                return;
            }

            // Example: a controller in slot 0 dropped at index 2 gives SwapParameters(0, 2), and
            // the provider then gets the updated controller array.
            DisplaySet.SwapParameters(sourceIndex, targetIndex);
            parameterSetProvider.ReorderParameters(DisplaySet.InstanceIdentifier, DisplaySet.ParameterControllers);
        }

        private void SubscribeToEvents()
        {
            DisplaySet.ParameterAdded += HandleParameterAdded;
            DisplaySet.ParameterRemoved += HandleParameterRemoved;
            DisplaySet.ParameterArrayLengthChanged += HandleParameterArrayLengthChanged;
        }

        /// <summary>
        /// Must mirror SubscribeToEvents; called from disposal.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            DisplaySet.ParameterAdded -= HandleParameterAdded;
            DisplaySet.ParameterRemoved -= HandleParameterRemoved;
            DisplaySet.ParameterArrayLengthChanged -= HandleParameterArrayLengthChanged;
        }
        #endregion
        #region Private Static Variables
        private static readonly Type[] SupportedDragDropTypes =
        {
            typeof(IParameterController),
            typeof(DraggedParameters)
        };
        #endregion
    }

}
