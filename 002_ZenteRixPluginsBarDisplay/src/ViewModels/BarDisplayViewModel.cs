/*
 * Shows one bar per primary parameter of the display's parameter set, each with its latest sample
 * value and optional statistic indicators. Events from the parameter set provider and the session
 * service keep ParametersView in step with the provider's parameter controllers. Adds to the view
 * are scheduled on the dispatcher, and removals either go through it or run directly. On each
 * update tick, OnUpdate starts at most one background fetch, which reads the previous sample near
 * the session cursor and writes it into the matching view model. UpdateUi and
 * SynchroniseDisplayParameterCollection do not fetch anything; they clear the pending-fetch id so
 * that the next tick starts a fresh fetch.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Windows.Media;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.BarDisplay.Interfaces;
using System.Linq;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Plugins.BarDisplay.Input;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;

namespace ZenteRix.Plugins.BarDisplay.ViewModels
{
    /// <summary>
    /// Drag-and-drop of DraggedParameters comes in through IDroppable, and a key handler is
    /// registered for this display instance only.
    /// </summary>
    internal sealed class BarDisplayViewModel: UpdateAwareDisplayViewModelBase, IBarDisplayViewModel, IDroppable
    {
        /// <summary>
        /// Added to the primary session's Point before a PreviousSample request. For example, a
        /// cursor at 1000 becomes a lookup point of 1001, so the search starts one unit past the
        /// cursor.
        /// </summary>
        private const int PreviousSampleForwardTimeOffset = 1;
        /// <summary>
        /// Passed to SetMaximumNumberOfParameters in the constructor, which caps this display at 16
        /// parameters.
        /// </summary>
        private const int MaximumNumberOfParameters = 16;

        private readonly IKeyHandlingService keyHandlingService;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly IStatisticsController statisticsController;

        /// <summary>
        /// Guid.Empty means no background fetch is pending. OnUpdate sets this field, and only
        /// callbacks passed to Update clear it.
        /// </summary>
        private Guid currentUpdateParameterSampleValuesTaskId;

        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems
        {
            // Builds a new list on every read, so the menu reflects the current shortcut and base
            // items.
            get { return GetContextMenuItemsForDisplay(); }
        }

        public Type[] DataTypes
        {
            // Only DraggedParameters payloads are advertised as droppable.
            get { return SupportedDragDropTypes; }
        }

        public Color DisplayBackgroundColor
        {
            // Black is passed as the value to use when no stored colour exists.
            get { return GetPropertyColorValue(Colors.Black); }
            set { SetPropertyColorValue(DisplayBackgroundColor, value); }
        }

        public int NumberOfParameters
        {
            // Counts only available set controllers, so this can differ from ParametersView.Count,
            // which holds every primary that was added.
            get { return ParameterSetProvider.ParameterSetControllers.Count(p => p.IsAvailable); }
        }

        /// <summary>
        /// Holds at most one entry per parameter controller InstanceIdentifier, because
        /// TryAddParameterToView checks for duplicates before adding.
        /// </summary>
        public IDeferredNotificationObservableCollection<ParameterViewModel> ParametersView { get; }

        public ICommand SelectParameterCommand { get; set; }

        public bool ShowIntervalMarkers
        {
            get { return GetPropertyValue(true); }
            set { SetPropertyValue(ShowIntervalMarkers, value); }
        }

        public bool ShowParameter
        {
            get { return GetPropertyValue(true); }
            set { SetPropertyValue(ShowParameter, value); }
        }

        public ICommand ShowParameterDisplayPropertiesCommand { get; set; }

        public bool ShowStatisticIndicators
        {
            get { return GetPropertyValue(true); }
            set
            {
                // The registration work runs only when SetPropertyValue returns true, so assigning
                // the same value again does not register or unregister anything a second time.
                if (SetPropertyValue(ShowStatisticIndicators, value))
                {
                    if (value)
                    {
                        // Register all of the parameters in one swell foop (This will save us a small chunk of time)
                        statisticsController.RegisterForStatistics(ParametersView.Select(p => p.Model).ToList(), StatisticLevel.Session);
                        // Statistics for the primary composite session are refreshed across every
                        // set controller straight after registration, before the indicators are
                        // switched on.
                        statisticsController.RefreshDataStatistics(CompositeSessionContainerController.PrimaryCompositeSession, null,
                                                                ParameterSetProvider.ParameterSetControllers, false);

                        // Show all of the statistic indicator
                        foreach (ParameterViewModel param in ParametersView)
                            param.ShowStatisticIndicators = true;
                    }
                    else
                    {
                        // Unregistration is done one parameter at a time, unlike the single
                        // batched registration call above.
                        foreach (ParameterViewModel param in ParametersView)
                        {
                            statisticsController.UnregisterFromStatistics(param.Model, StatisticLevel.Session);
                            param.ShowStatisticIndicators = false;
                        }
                    }
                }
            }
        }

        public bool UseParameterColor
        {
            get { return GetPropertyValue(true); }
            set
            {
                // Only existing items are updated here; items added later get the current value
                // through the ParameterViewModel constructor in TryAddParameterToView.
                if (SetPropertyValue(UseParameterColor, value))
                {
                    // Each view model keeps its own copy of the flag, so it has to be pushed to
                    // every existing item.
                    foreach (ParameterViewModel p in ParametersView)
                        p.UseParameterColor = value;
                }
            }
        }

        public BarDisplayViewModel(IKeyHandlingServiceFactory keyHandlingServiceFactory, IComponentResolver componentResolver,
            IParameterPropertiesController parameterPropertiesController, IStatisticsControllerFactory statisticsControllerFactory)
                : base(componentResolver)
        {
            this.parameterPropertiesController = parameterPropertiesController;
            // Each display gets its own statistics controller from the factory, and its
            // ShouldUpdate is later tied to ShouldRetrieveData.
            statisticsController = statisticsControllerFactory.Create();

            SetMaximumNumberOfParameters(MaximumNumberOfParameters);
            // The key handling service is scoped to this instance's identifier and must be
            // assigned before RegisterApplicationHotKeys runs on the next line.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            RegisterApplicationHotKeys();
            SubscribeToSignalsAndCommands();

            // The parameter collection and both commands are created after the event subscriptions
            // have been made.
            ParametersView = new DeferredNotificationObservableCollection<ParameterViewModel>();
            SelectParameterCommand = new DelegateCommand<ParameterViewModel>(SelectParameter);
            ShowParameterDisplayPropertiesCommand = new DelegateCommand<ParameterViewModel>(ExecuteShowParameterDisplayPropertiesCommand);
        }

        /// <summary>
        /// Does not push values itself; through SynchroniseDisplayParameterCollection it only
        /// clears the pending-fetch id when the display may process, so the next update tick
        /// fetches fresh values.
        /// </summary>
        public void ResendLatestDisplayData()
        {
            SynchroniseDisplayParameterCollection();
        }

        /// <summary>
        /// Returns true only for a DraggedParameters payload that comes from another display and
        /// has at least one model. Each model is matched by Identifier against the container's
        /// parameters, and the first match is added to this display's provider.
        /// </summary>
        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            var draggedParams = data as DraggedParameters;

            // Drops whose source is this same display are rejected, so a parameter dragged within
            // the display is not added to it again.
            if (draggedParams != null &&
                InstanceIdentifier != draggedParams.SourceDisplayIdentifier &&
                draggedParams.ParameterSetModels.Any())
            {
                foreach (var parameterIdentifier in draggedParams.ParameterSetModels)
                {
                    var parameterSet = CompositeSessionContainerController.Parameters
                        .FirstOrDefault(p => p.Identifier == parameterIdentifier.Identifier);

                    ParameterSetProvider.AddParameterSet(parameterSet);
                }

                return true;
            }

            return false;
        }

        public void AddParameters(IEnumerable<ParameterSetModel> parameterSetModels)
        {
            // Hands the models, together with the session service, container controller and this
            // display's provider, to the AddParameters extension.
            parameterSetModels.AddParameters(SessionService, CompositeSessionContainerController, ParameterSetProvider);
        }

        public void ExecuteShowParameterDisplayPropertiesCommand(ParameterViewModel parameterViewModel)
        {
            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;

            // When the display is not processing, for example because it is disposed, not
            // retrieving data or has no primary session, nothing is selected and no properties
            // view opens.
            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            // Unlike SelectParameter, this does not clear the selection on the other parameters
            // before opening the display-level parameter properties view.
            parameterViewModel.Model.IsSelected = true;
            parameterPropertiesController.ShowParameterProperties(PropertyLevel.Display, ParameterPropertiesViewName);
        }

        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var menuItems = new List<IContextMenuItemViewModel>();
            // Keyboard shortcut items are listed first and the base display items follow.
            menuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));
            menuItems.AddRange(base.GetContextMenuItemsForDisplay());

            return menuItems;
        }

        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            // SynchroniseDisplayParameterCollection returns early when ShouldRetrieveData is
            // false, so turning retrieval off leaves the pending-fetch id as it is.
            SynchroniseDisplayParameterCollection();
            // Statistics updates follow the same retrieval flag as the display.
            statisticsController.ShouldUpdate = ShouldRetrieveData;
        }

        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);

            // Clears the pending-fetch id so that the next tick reads values at the new data
            // point.
            UpdateUi();
        }

        /// <summary>
        /// Left empty, so a change of data range alone does not trigger a refresh.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
        }

        protected override void OnDisposeManagedResources()
        {
            // The key service is disposed and every provider and session handler is detached
            // before the base releases its own resources.
            keyHandlingService.Dispose();
            UnsubscribeFromEventsAndSignals();

            base.OnDisposeManagedResources();
        }

        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            base.OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);

            UpdateUi();
        }

        protected override void OnUpdate()
        {
            // While the task id is non-empty, further update ticks are skipped, so only one
            // background value fetch runs at a time. The id is reset to Guid.Empty by UpdateUi,
            // SynchroniseDisplayParameterCollection and the finally block below, which clears it
            // when its own fetch ends.
            if (currentUpdateParameterSampleValuesTaskId != Guid.Empty)
                return;

            // A fresh id is made for each fetch so that its finally block can tell whether the
            // pending id still belongs to it.
            Guid taskId = Guid.NewGuid();

            Scheduler.Schedule(DispatcherSchedulerProvider.TaskPool, () =>
            {
                try
                {
                    // Any exception thrown here is logged and swallowed, so one failed read does
                    // not stop later ticks.
                    GetParametersValueAndUpdateDisplay();
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to update parameter sample values for Bar display", e);
                }
                finally
                {
                    // The id clear is marshalled through Update, so it lands after the fetch
                    // regardless of success or failure.
                    Update(() =>
                        {
                            // Suppose fetch A is running when UpdateUi clears the id, and the next
                            // tick starts fetch B. When A finishes, it sees B's id and leaves it
                            // untouched, so B still blocks further ticks.
                            if (currentUpdateParameterSampleValuesTaskId == taskId)
                                currentUpdateParameterSampleValuesTaskId = Guid.Empty;
                        });
                }
            });

            // The id is assigned once the fetch has been scheduled, and from then on the guard
            // above skips ticks until something clears it.
            currentUpdateParameterSampleValuesTaskId = taskId;
        }

        private bool AreParametersSetControllersAvailable()
        {
            IParameterSetProvider parameterSetProvider = ParameterSetProvider;

            // Returns false when the provider is null, its controller list is null, or the list is
            // empty.
            return parameterSetProvider?.ParameterSetControllers != null &&
                    parameterSetProvider.ParameterSetControllers.Count > 0;
        }

        private void GetParametersValueAndUpdateDisplay()
        {
            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;

            // Nothing is read when the display cannot process or has no bars to update.
            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController) ||
                    ParametersView.Count == 0)
            {
                return;
            }

            // The lookup point is the primary session's Point plus the forward offset, for example
            // 500 + 1 = 501.
            long lastLapCount = compositeSessionContainerController.PrimaryCompositeSession.Point;
            lastLapCount += PreviousSampleForwardTimeOffset;

            foreach (IParameterSetController parameterSetController in ParameterSetProvider.ParameterSetControllers)
            {
                // Null sets and sets without parameter controllers are skipped.
                if (parameterSetController?.ParameterControllers == null ||
                    parameterSetController.ParameterControllers.Count == 0)
                {
                    continue;
                }

                // Only the first parameter controller of each set is read; any others in the set
                // are ignored here.
                IParameterController paramController = parameterSetController.ParameterControllers[0];

                if (!paramController.IsAvailable)
                    continue;

                // This writes to the shared controller's Point, so the lookup point stays set on
                // that controller after the loop.
                paramController.Point = lastLapCount;

                // IsLive is passed through to the request; a null result means no sample was found
                // and the bar is skipped.
                ISampleDataResult dataRequestResult = paramController.TryGetSampleInDataRequestRange(SampleDirection.PreviousSample, IsLive);

                if (dataRequestResult == null)
                    continue;

                // Only the first data element is used. A NaN value leaves the bar at its previous
                // value instead of blanking it.
                double parameterValue = dataRequestResult.Result.Data[0];
                if (!Double.IsNaN(parameterValue))
                {
                    // The match here is by reference to the model, while the other lookups in this
                    // class compare InstanceIdentifier.
                    ParameterViewModel parameterViewModel = ParametersView.FirstOrDefault(p => p.Model == paramController);
                    if (parameterViewModel != null)
                        parameterViewModel.ParameterValue = parameterValue;
                }
            }

            // While indicators are shown, statistics are refreshed again after every fetch.
            if (ShowStatisticIndicators)
                statisticsController.RefreshDataStatistics(CompositeSessionContainerController.PrimaryCompositeSession, null,
                                               ParameterSetProvider.ParameterSetControllers, false);
        }

        /// <summary>
        /// Detaches the three handlers that TryAddParameterToView attached; the view model itself
        /// is left in the collection.
        /// </summary>
        private void HandleParameterControllerDisposed(object sender, EventArgs e)
        {
            var paramController = (IParameterController)sender;
            paramController.Disposed -= HandleParameterControllerDisposed;
            paramController.UnderlyingDataSourceChanged -= HandlerParameterControllerUnderlyingDataSourceChanged;
            paramController.FormatStringChanged -= HandlerParameterControllerFormatStringChanged;
        }

        private void HandleParameterSetControllerSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            // Handles both the all-synced and the single-synced events; only sets with a non-null
            // Primary are added, and duplicates are skipped inside TryAddParameterToView.
            foreach (IParameterSetController parameterSetController in e.ParameterSetControllers.Where(parameterSetController => parameterSetController.Primary != null))
                TryAddParameterToView(parameterSetController.Primary);

            UpdateUi();
        }

        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, ParameterSetControllersIndexChangeEventArgs e)
        {
            // A FirstIndexChanged of -1 means no display index moved, so the view is left as it
            // is.
            if (e.FirstIndexChanged == -1)
                return;

            // Available primaries are removed at once, and then every set's primary is added again
            // in the provider's current order. Because TryAddParameterToView appends, the view
            // ends up in that order, with statistics unregistered and then registered again.
            foreach (IParameterController paramController in ParameterSetProvider.AvailablePrimaryParameterControllers)
                RemoveParameterFromView(paramController);

            foreach (IParameterSetController parameterSetController in ParameterSetProvider.ParameterSetControllers)
                TryAddParameterToView(parameterSetController.Primary);

            UpdateUi();
        }

        private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
        {
            var parameterSetProvider = (IParameterSetProvider)sender;
            ((INotifyOfDisposal)parameterSetProvider).Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            parameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleParameterSetControllerSyncedToSession;
            parameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetControllerSyncedToSession;
        }

        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            // Controllers added to a set without a primary are ignored.
            if (e.ParameterSetController.Primary == null)
                return;

            TryAddParameterToView(e.ParameterSetController.Primary);
            UpdateUi();
        }

        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            // Removal is scheduled on the dispatcher here, whereas the index-refresh handler calls
            // RemoveParameterFromView directly.
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () => RemoveParameterFromView(e.Parameter));
        }

        private void HandlerParameterControllerFormatStringChanged(object sender, EventArgs e)
        {
            var parameterController = sender as IParameterController;
            ParameterViewModel parameterViewModel = ParametersView.FirstOrDefault(p => p.Model.InstanceIdentifier == parameterController.InstanceIdentifier);

            if (parameterViewModel == null)
                return;

            // Interval markers are refreshed only for controllers that have a bar in this view.
            NotifyIntervalUpdate(parameterController);
        }

        private void HandlerParameterControllerUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            UpdateUi();
        }

        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            // When a session unloads, the pending-fetch id is cleared so that the next tick reads
            // again.
            SynchroniseDisplayParameterCollection();
        }

        private bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController == null)
            {
                return false;
            }

            return compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
        }

        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // The hot key handler is shared, so the ViewModelId check makes sure only the display
            // the key input was aimed at opens its properties.
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Display);
        }

        private void NotifyIntervalUpdate(IParameterController parameterController)
        {
            // Modify the DisplayMaximum slightly to get the interval marks to update
            parameterController.DisplayMaximum += 1;
            // The net value is unchanged; for example, 100 becomes 101 and then 100 again.
            parameterController.DisplayMaximum -= 1;
        }

        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties);
        }

        private void RemoveParameterFromView(IParameterController paramController)
        {
            // No point in removing if it's already been removed
            if (ParametersView.All(p => p.Model.InstanceIdentifier != paramController.InstanceIdentifier))
                return;

            // The handlers are detached before the item is removed, matching the three that
            // TryAddParameterToView attaches.
            paramController.Disposed -= HandleParameterControllerDisposed;
            paramController.UnderlyingDataSourceChanged -= HandlerParameterControllerUnderlyingDataSourceChanged;
            paramController.FormatStringChanged -= HandlerParameterControllerFormatStringChanged;
            // The controller's statistics lap range is reset to an empty range starting at 0.
            paramController.StatisticsRequestLapRange = new DataRange(0, 0);

            ParameterViewModel parameterViewModel = ParametersView.FirstOrDefault(p => p.Model.InstanceIdentifier == paramController.InstanceIdentifier);

            if (parameterViewModel != null)
            {
                // Unregisters only while indicators are shown, the same condition under which
                // TryAddParameterToView and the ShowStatisticIndicators setter register.
                if (ShowStatisticIndicators)
                    statisticsController.UnregisterFromStatistics(parameterViewModel.Model, StatisticLevel.Session);

                ParametersView.Remove(parameterViewModel);
            }

            // NumberOfParameters is derived from the provider's available sets, so it is
            // re-announced even though it is not computed from the view.
            NotifyPropertyChanged("NumberOfParameters");
        }

        private void SelectParameter(ParameterViewModel parameterViewModel)
        {
            // Clearing every bar's selection first keeps exactly one parameter selected.
            foreach (IParameterController paramController in ParametersView.Select(vm => vm.Model))
                paramController.IsSelected = false;

            parameterViewModel.Model.IsSelected = true;
        }

        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // The checks run from cheapest to most involved: disposal and retrieval flag, then
            // primary session, then set controllers.
            if (!ShouldDisplayUpdate())
                return false;

            if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
                return false;

            if (!AreParametersSetControllersAvailable())
                return false;

            return true;
        }

        private bool ShouldDisplayUpdate()
        {
            // A disposed display, or one that is not retrieving data, never updates.
            if (IsDisposed || !ShouldRetrieveData)
                return false;

            return true;
        }

        private void SubscribeToSignalsAndCommands()
        {
            SessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            ParameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
            ParameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.AllParameterSetControllersSyncedToSession += HandleParameterSetControllerSyncedToSession;
            ParameterSetProvider.ParameterSetControllerSyncedToSession += HandleParameterSetControllerSyncedToSession;
        }

        private void SynchroniseDisplayParameterCollection()
        {
            if (!ShouldDisplayUpdate())
                return;

            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;

            // Returns without clearing the id when there is no primary session or there are no set
            // controllers.
            if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController) || !AreParametersSetControllersAvailable())
                return;

            // Only the pending-fetch id is cleared; the values themselves are fetched by the next
            // OnUpdate.
            Update(() =>
                {
                    currentUpdateParameterSampleValuesTaskId = Guid.Empty;
                });
        }

        private void TryAddParameterToView(IParameterController paramController)
        {
            // A null controller is ignored, which covers sets that have no primary.
            if (paramController == null)
                return;

            // The whole add is deferred to the dispatcher, and the duplicate check runs inside it.
            // If two calls are queued for the same controller, the second finds the first's item
            // and adds nothing.
            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
            {
                if (ParametersView.Any(p => p.Model.InstanceIdentifier == paramController.InstanceIdentifier))
                    return;

                paramController.Disposed += HandleParameterControllerDisposed;
                paramController.UnderlyingDataSourceChanged += HandlerParameterControllerUnderlyingDataSourceChanged;
                paramController.FormatStringChanged += HandlerParameterControllerFormatStringChanged;

                // The new bar starts with the display's current colour and indicator settings.
                ParametersView.Add(new ParameterViewModel(paramController, UseParameterColor, ShowStatisticIndicators));

                // Registers only this controller, matching the registration done for the whole
                // view in the ShowStatisticIndicators setter.
                if (ShowStatisticIndicators)
                    statisticsController.RegisterForStatistics(new List<IParameterController>() { paramController }, StatisticLevel.Session);

                NotifyPropertyChanged("ParametersView");
                NotifyPropertyChanged("NumberOfParameters");
            });
        }

        private void UnsubscribeFromEventsAndSignals()
        {
            // Must detach exactly the handlers attached in SubscribeToSignalsAndCommands, one for
            // one.
            SessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;
            ParameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            ParameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleParameterSetControllerSyncedToSession;
            ParameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetControllerSyncedToSession;
        }

        private void UpdateUi()
        {
            ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;

            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            // Clears the id so that the next OnUpdate tick starts a fetch; no values are read
            // here.
            Update(() =>
            {
                currentUpdateParameterSampleValuesTaskId = Guid.Empty;
            });
        }

        /// <summary>
        /// A single shared array backs the DataTypes property for every instance.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = new Type[] { typeof(DraggedParameters) };

        /// <summary>
        /// The explicit interface member forwards both reads and writes to the base
        /// AutoDataRefreshRateHz property.
        /// </summary>
        AutoDataRefreshRatesHz IBarDisplayViewModel.AutoDataRefreshRateHz
        {
            get
            {
                return AutoDataRefreshRateHz;
            }
            set
            {
                AutoDataRefreshRateHz = value;
            }
        }
    }
}
