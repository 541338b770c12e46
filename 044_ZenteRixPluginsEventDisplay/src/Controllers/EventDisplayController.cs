/*
 * Maintains a filtered, time-ordered list of session events for a data grid and keeps the grid's
 * selection in step with the primary session's current point. All processing runs as work items on
 * a shared work queue, keyed by the static Guids below; CreateProcessors must register every
 * processor before anything enqueues work, including InitialiseFilters and the event handlers
 * added by SubscribeToEvents. Event data flows from the event data provider into an item cache,
 * which is built with the Filter predicate. Dispatcher work items then copy the cached items into
 * EventDataCollection, which backs the view's collection view, and pick the row to select. Several
 * fields, such as shouldRetrieveData, pannerIsLive, updatedDataPoint and the current filters, are
 * written by some work items and read by others.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.EventDisplay.Interfaces;
using ZenteRix.Plugins.EventDisplay.Models;
using ZenteRix.Plugins.EventDisplay.ViewModel;

namespace ZenteRix.Plugins.EventDisplay.Controllers
{
    internal sealed class EventDisplayController : DisposableBase
    {
        /// <summary>
        /// Each Guid is created once per process and shared by all controller instances; it is the
        /// key under which CreateProcessors registers a handler and under which the rest of the
        /// class enqueues that kind of work.
        /// </summary>
        internal static readonly Guid SetTabControlSelectedIndexWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetEnablePriorityBasedColouringHighWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetEnablePriorityBasedColouringLowWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetEnablePriorityBasedColouringMediumWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetEventTextFontFamilyWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetEventTextFontSizeWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetIncludeEventIdInSearchStringWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetIncludeGroupNameInSearchStringWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetPannerIsLiveWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetSearchTextWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetSelectedIndexWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetSelectEventWhenPanningWorkId = System.Guid.NewGuid();
        internal static readonly Guid NotifyShouldRetrieveDataChangedWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetTimebaseFromTimestampWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateFrequencyHertzWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateFilterAndScheduleEventDataUpdateWorkId = System.Guid.NewGuid();
        internal static readonly Guid CompositeSessionContainerChangedWorkId = System.Guid.NewGuid();
        internal static readonly Guid SelectEventClosestToCurrentTimeWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateEventParameterDataWorkId = System.Guid.NewGuid();
        internal static readonly Guid PrimarySessionChangedWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateEventDataAndDisplayWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateDisplayWithFilteredEventCollectionWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateInLiveModeWorkId = System.Guid.NewGuid();
        internal static readonly Guid SetSelectedEventAtCurrentPointWorkId = System.Guid.NewGuid();
        internal static readonly Guid EventDataProcessedWorkId = System.Guid.NewGuid();
        internal static readonly Guid EventDataUpdatedWorkId = System.Guid.NewGuid();
        internal static readonly Guid EventFilterChangedWorkId = System.Guid.NewGuid();
        internal static readonly Guid PreviewKeyHandlerWorkId = System.Guid.NewGuid();
        internal static readonly Guid SessionServiceCompositeSessionUnloadedWorkId = System.Guid.NewGuid();
        internal static readonly Guid OnDataGridLoadedWorkId = System.Guid.NewGuid();
        internal static readonly Guid AddEventParameterDataWorkId = System.Guid.NewGuid();
        internal static readonly Guid ClearColumnDataWorkId = System.Guid.NewGuid();
        internal static readonly Guid RemoveColumnDataId = System.Guid.NewGuid();
        internal static readonly Guid ClearEventsWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateDataPointedChangedOnDispatcherWorkId = System.Guid.NewGuid();
        internal static readonly Guid UpdateEventsAndSelectLastEventWorkId = System.Guid.NewGuid();
        internal static readonly Guid ClearAndUpdateEventsWorkId = System.Guid.NewGuid();

        // Internal Variables
        internal IReadOnlyDictionary<string, ISet<string>> CurrentEventFilters;

        // Private Variables
        private readonly ILogger logger;
        /// <summary>
        /// Created in CreateProcessors with a 0.1 second interval;
        /// ProcessSetUpdateFrequencyHertzWork later replaces that interval.
        /// </summary>
        private readonly IWorkThrottlerFactory workThrottlerFactory;
        private readonly IEventFilterProvider eventFilterProvider;
        private readonly IEventDataProvider eventDataProvider;
        /// <summary>
        /// Null until CreateProcessors runs, so any call that enqueues work needs that call to have
        /// happened first.
        /// </summary>
        private IWorkQueue workQueue;
        private IWorkThrottler workThrottler;
        private readonly IWindowLoader windowLoader;
        private ICompositeSessionContainerController compositeSessionContainerController;
        private IEventDataItemCache eventDataItemCache;
        private readonly IParameterSetProvider parameterSetProvider;
        private EventDataFilterService eventDataFilterService;
        private readonly EventDisplayViewModel view;
        /// <summary>
        /// The instance id of the session whose data was last kept on screen while retrieval was
        /// switched off; when retrieval is switched back on, a match means the list can be kept and
        /// only the selection refreshed.
        /// </summary>
        private CompositeSessionIdentifier lastHistoricSessionRetrievedDataFor = CompositeSessionIdentifier.Empty;
        /// <summary>
        /// The instance id of the primary session the list was last loaded for, or null; it lets a
        /// primary-session-changed notification for the same instance skip the reload.
        /// </summary>
        private CompositeSessionIdentifier? primarySessionInstanceIdentifier;
        private DataGrid dataGrid;
        private bool enablePriorityBasedColouringHigh;
        private bool enablePriorityBasedColouringLow;
        private bool enablePriorityBasedColouringMedium;
        private string eventTextFontFamily;
        private int eventTextFontSize;
        private bool includeEventIdInSearchString;
        private bool includeGroupNameInSearchString;
        private bool pannerIsLive;
        private string searchText;
        private int selectedIndex;
        private bool selectEventWhenPanning;
        private bool shouldRetrieveData;
        private int tabControlSelectedIndex;
        /// <summary>
        /// Set to true just before this controller moves the session point itself;
        /// FilterSetSelectedEventAtCurrentPoint reads it, resets it and discards one reselection
        /// request.
        /// </summary>
        private bool updatedDataPoint;

        // Properties
        private bool CurrentFilter => tabControlSelectedIndex == 4;
        /// <summary>
        /// Created in Initialise and disposed in OnDisposeManagedResources; it owns the parameter
        /// columns whose data is attached to each event item.
        /// </summary>
        private EventDisplayParameterColumnController EventDisplayColumnController { get; set; }

        /// <summary>
        /// Modified only by the dispatcher work items below. Task-pool work takes a ToList snapshot
        /// before iterating, so it does not walk the live collection.
        /// </summary>
        internal DeferredNotificationObservableCollection<IEventDataItemViewModel> EventDataCollection { get; set; }

        /// <summary>
        /// Builds a new list from the grid's current selection on every read. An entry that does
        /// not implement IEventDataItemViewModel becomes null because of the 'as' cast. The list is
        /// empty before the grid has loaded.
        /// </summary>
        private List<IEventDataItemViewModel> SelectedItems
        {
            get
            {
                var list = new List<IEventDataItemViewModel>();
                var dataGridSelectedItems = dataGrid?.SelectedItems;

                if (dataGridSelectedItems != null)
                {
                    list.AddRange(dataGridSelectedItems.Cast<object>()
                        .Select(item => item as IEventDataItemViewModel));
                }

                return list;
            }
        }

        /// <summary>
        /// Stores the dependencies and builds the filter service, column controller, cache and
        /// collection through Initialise. The work queue is not available yet; it comes later
        /// through CreateProcessors.
        /// </summary>
        public EventDisplayController(EventDisplayViewModel viewModel, ILogger logger, IParameterSetProvider parameterSetProvider,
            IWorkThrottlerFactory workThrottlerFactory, IEventFilterProvider eventFilterProvider, IEventDataProvider eventDataProvider,
            IWindowLoader windowLoader)
        {
            view = viewModel;
            this.logger = logger;
            this.parameterSetProvider = parameterSetProvider;
            this.workThrottlerFactory = workThrottlerFactory;
            this.eventFilterProvider = eventFilterProvider;
            this.eventDataProvider = eventDataProvider;
            this.windowLoader = windowLoader;

            Initialise();
        }

        /// <summary>
        /// Disposes only the column controller; the handlers added by SubscribeToEvents are removed
        /// separately through UnsubscribeFromEvents.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            EventDisplayColumnController.Dispose();
        }

        /// <summary>
        /// Registers one handler per work id on the given queue. AddDispatcherProcessor is used
        /// where the handler touches the grid or EventDataCollection, and AddTaskPoolProcessor is
        /// used for heavier data work. Where a second delegate is given, it returns a
        /// ProcessorFilterResult that decides whether a queued item runs or is discarded.
        /// </summary>
        internal void CreateProcessors(IWorkQueue workQueue)
        {
            this.workQueue = workQueue;
            workThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromSeconds(0.1));

            // Must be declared before created first work item added to work queue!! 

            workQueue.AddProcessor<Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz>(UpdateFrequencyHertzWorkId,
                (_, rate) => { ProcessSetUpdateFrequencyHertzWork(rate); });

            // The property setter handlers only store a value, push it into the cache, or schedule
            // a refresh, so the view model can set options without touching controller state
            // directly.
            workQueue.AddProcessor<int>(SetTabControlSelectedIndexWorkId, (_, selectedIndex) => { ProcessSetTabControlSelectedIndexWork(selectedIndex); });

            // The three priority colouring handlers store the flag and update the background
            // colour of the cached items for that one priority.
            workQueue.AddProcessor<bool>(SetEnablePriorityBasedColouringHighWorkId, (_, value) => { ProcessSetEnablePriorityBasedColouringHighWork(value); });

            workQueue.AddProcessor<bool>(SetEnablePriorityBasedColouringLowWorkId, (_, value) => { ProcessSetEnablePriorityBasedColouringLowWork(value); });

            workQueue.AddProcessor<bool>(SetEnablePriorityBasedColouringMediumWorkId, (_, value) => { ProcessSetEnablePriorityBasedColouringMediumWork(value); });

            workQueue.AddProcessor<string>(SetEventTextFontFamilyWorkId, (_, value) => { ProcessSetEventTextFontFamilyWork(value); });

            workQueue.AddProcessor<int>(SetEventTextFontSizeWorkId, (_, value) => { ProcessSetEventTextFontSizeWork(value); });

            workQueue.AddProcessor<bool>(SetIncludeEventIdInSearchStringWorkId, (_, value) => { ProcessSetIncludeEventIdInSearchStringWork(value); });

            workQueue.AddProcessor<bool>(SetIncludeGroupNameInSearchStringWorkId, (_, value) => { ProcessSetIncludeGroupNameInSearchStringWork(value); });

            workQueue.AddProcessor<bool>(SetPannerIsLiveWorkId, (_, value) => { ProcessSetPannerIsLiveWork(value); });

            workQueue.AddProcessor<string>(SetSearchTextWorkId, (_, value) => { ProcessSetSearchTextWork(value); });

            workQueue.AddProcessor<int>(SetSelectedIndexWorkId, (_, value) => { ProcessSetSelectedIndexWork(value); });

            workQueue.AddProcessor<bool>(SetSelectEventWhenPanningWorkId, (_, value) => { ProcessSetSelectEventWhenPanningWork(value); });

            // Provider notifications arrive here after HandleEventDataProcessed and
            // HandleEventDataUpdated have queued them; the handlers check that the notification
            // belongs to the current primary session.
            workQueue.AddProcessor<SessionEventDataArgs>(EventDataProcessedWorkId, (_, sessionEventDataArgs) => ProcessEventDataProcessedWork(sessionEventDataArgs));

            workQueue.AddProcessor<SessionEventDataArgs>(EventDataUpdatedWorkId, (_, sessionEventDataArgs) => ProcessEventDataUpdatedWork(sessionEventDataArgs));

            workQueue.AddProcessor<FilteredArgs>(EventFilterChangedWorkId, (_, e) => ProcessEventFilterChangedWork(e));

            // Registered on the dispatcher; the handler reads keyboard modifier state and
            // EventDataCollection, and it marks the key input as suppressed.
            workQueue.AddDispatcherProcessor<KeyInputInfo>(PreviewKeyHandlerWorkId, (_, e) => ProcessPreviewKeyHandlerWork(e));

            // Unload, retrieval toggle and container change work run on the task pool and only end
            // up queuing further work.
            workQueue.AddTaskPoolProcessor(SessionServiceCompositeSessionUnloadedWorkId,
                _ => { ProcessSessionServiceCompositeSessionUnloadedWork(); });

            workQueue.AddTaskPoolProcessor<bool>(NotifyShouldRetrieveDataChangedWorkId,
                (_, value) => { ProcessNotifyShouldRetrieveDataChangedWork(value); });

            workQueue.AddTaskPoolProcessor<ICompositeSessionContainerController>(CompositeSessionContainerChangedWorkId,
                (_, value) => { ProcessCompositeSessionContainerChangedWork(value); });

            // Discarded through FilterShouldDisplayUpdate while the controller is disposed or data
            // retrieval is off, as are the parameter update and primary-session-changed items
            // below.
            workQueue.AddProcessor(SelectEventClosestToCurrentTimeWorkId, _ => ProcessSelectEventClosestToCurrentTimeWork(),
                _ => FilterShouldDisplayUpdate());

            workQueue.AddTaskPoolProcessor<IParameterSetController>(UpdateEventParameterDataWorkId,
                (_, controller) => { ProcessUpdateEventParameterDataWork(controller); }, (_, _) => FilterShouldDisplayUpdate());

            workQueue.AddTaskPoolProcessor(PrimarySessionChangedWorkId, _ => { ProcessPrimarySessionChangedWork(); }, _ => FilterShouldDisplayUpdate());

            // The container controller is captured at enqueue time and passed in with the item, so
            // the handler works on the controller that was current when the key was pressed.
            workQueue.AddTaskPoolProcessor<ICompositeSessionContainerController, IEventDataItemViewModel>(SetTimebaseFromTimestampWorkId,
                (_, controller, eventData) => { ProcessSetTimebaseFromTimestampWork(controller, eventData); });

            workQueue.AddProcessor(UpdateFilterAndScheduleEventDataUpdateWorkId, _ => ProcessUpdateFilterAndScheduleEventDataUpdateWork());

            workQueue.AddTaskPoolProcessor<bool>(UpdateEventDataAndDisplayWorkId, (_, refresh) => ProcessUpdateEventDataAndDisplayWork(refresh));

            workQueue.AddProcessor<bool>(UpdateDisplayWithFilteredEventCollectionWorkId,
                (_, refresh) => ProcessUpdateDisplayWithFilteredEventCollectionWork(refresh));

            workQueue.AddProcessor(UpdateInLiveModeWorkId, _ => ProcessUpdateInLiveModeWork());

            workQueue.AddTaskPoolProcessor(SetSelectedEventAtCurrentPointWorkId, _ => ProcessSetSelectedEventAtCurrentPointWork(),
                _ => FilterSetSelectedEventAtCurrentPoint());

            workQueue.AddTaskPoolProcessor<object>(OnDataGridLoadedWorkId, (_, obj) => ProcessOnDataGridLoadedWork(obj));

            // The only registration that passes ProcessingMode.Sequential; the two nulls fill the
            // optional parameters that come before it.
            workQueue.AddTaskPoolProcessor<ParameterColumnViewModel>(AddEventParameterDataWorkId, (_, newParameterColumnItem) => ProcessAddEventParameterDataWork(newParameterColumnItem),
                null, null, ProcessingMode.Sequential);

            workQueue.AddTaskPoolProcessor(ClearColumnDataWorkId, _ => ProcessClearColumnDataWork());

            workQueue.AddTaskPoolProcessor<ParameterColumnViewModel>(RemoveColumnDataId, (_, parameterColumnInfo) => ProcessRemoveColumnData(parameterColumnInfo));

            // These four handlers run on the dispatcher because they change EventDataCollection,
            // whose default collection view is bound to the grid, and set the grid selection.
            workQueue.AddDispatcherProcessor(ClearEventsWorkId, _ => ProcessClearEventsWork());

            workQueue.AddDispatcherProcessor(UpdateDataPointedChangedOnDispatcherWorkId, _ => ProcessUpdateDataPointedChangedOnDispatcherWork());

            workQueue.AddDispatcherProcessor(UpdateEventsAndSelectLastEventWorkId, _ => ProcessUpdateEventsAndSelectLastEventWork());

            workQueue.AddDispatcherProcessor(ClearAndUpdateEventsWorkId, _ => ProcessClearAndUpdateEventsWork());
        }

        /// <summary>
        /// Registers this display's scope with the filter provider and reads its grouped filters. A
        /// display with no filters of its own that is not synced to the global filters, and that
        /// has a "ClonedIdentity" entry, takes the configuration stored for that identity and saves
        /// it under its own scope. If that lookup fails, the empty result is stored back unchanged.
        /// Ends by queuing a filter update, so CreateProcessors must have run.
        /// </summary>
        internal void InitialiseFilters()
        {
            eventFilterProvider.RegisterGroupedFiltersId(view.ScopeIdentity.Identity);
            var filterResult = eventFilterProvider.GetGroupedFiltersToUseFor(view.ScopeIdentity.Identity);
            if (!filterResult.SyncedToGlobal && filterResult.GroupIdsToFilters.Count == 0 && view.Display.TryGetValue("ClonedIdentity", out string clonedIdentity))
            {
                if (eventFilterProvider.TryGetGroupedFiltersConfigurationFor(clonedIdentity, out var configuration))
                {
                    // Replaces the empty result so that the flags and filters copied from the
                    // source identity are used below.
                    filterResult = new GroupedFiltersResult(configuration.SyncedToGlobal, configuration.GroupIdsToFilters);
                }

                if (filterResult.SyncedToGlobal)
                {
                    eventFilterProvider.SetGroupedFiltersSyncedToGlobal(view.ScopeIdentity.Identity, true);
                }
                else
                {
                    eventFilterProvider.SetGroupedFilters(view.ScopeIdentity.Identity, filterResult.GroupIdsToFilters);
                }
            }

            CurrentEventFilters = filterResult.GroupIdsToFilters;
            // Drives the view's filter indicator; an empty map means no grouped filter is active.
            view.FilterIsApplied = CurrentEventFilters.Count > 0;
            view.FilterIsSyncedToGlobal = filterResult.SyncedToGlobal;

            workQueue.Enqueue(UpdateFilterAndScheduleEventDataUpdateWorkId);
        }

        /// <summary>
        /// Set selected index. Used to update selected item when time panner is paused
        /// </summary>
        internal void SetSelectedIndex(int index)
        {
            // Does nothing until ProcessOnDataGridLoadedWork has captured the grid.
            if (dataGrid == null)
            {
                return;
            }
            dataGrid.SelectedIndex = index;
        }
        /// <summary>
        /// Counts the controller's collection, not the filtered collection view shown in the grid.
        /// </summary>
        internal int EventDataCollectionCount() => EventDataCollection.Count;

        /// <summary>
        /// Subscribe to events
        /// </summary>
        internal void SubscribeToEvents()
        {
            // Each handler only enqueues work, so the queue must already exist when these events
            // start to fire.
            eventFilterProvider.NewFiltersAvailable += HandleEventFilterChanged;

            eventDataProvider.SessionEventDataProcessed += HandleEventDataProcessed;
            eventDataProvider.SessionEventDataUpdated += HandleEventDataUpdated;
        }

        /// <summary>
        /// Unsubscribe from events
        /// </summary>
        internal void UnsubscribeFromEvents()
        {
            // Removes the same three handlers that SubscribeToEvents added; without this the
            // providers keep references to this controller.
            eventFilterProvider.NewFiltersAvailable -= HandleEventFilterChanged;

            eventDataProvider.SessionEventDataProcessed -= HandleEventDataProcessed;
            eventDataProvider.SessionEventDataUpdated -= HandleEventDataUpdated;
        }

        /// <summary>
        /// Check if data grid has a selected items
        /// </summary>
        internal bool DataGridSelectedItems() => dataGrid is null || dataGrid.SelectedItems is null || dataGrid.SelectedItems.Count != 0;

        /// <summary>
        /// Show event filter window
        /// </summary>
        internal void ShowEventFiltersCommand() => windowLoader.ShowEventFilterWindow();

        /// <summary>
        /// Mask event groups found while using filter
        /// </summary>
        internal void MaskEventGroups()
        {
            // Passes the distinct group names of the selected rows, built by
            // GetSelectedEventGroups, for this display's scope.
            eventFilterProvider.MaskGroups(view.ScopeIdentity.Identity, GetSelectedEventGroups());
        }

        /// <summary>
        /// Unmask event groups found while using filter
        /// </summary>
        internal void UnmaskEventGroups()
        {
            eventFilterProvider.UnmaskGroups(view.ScopeIdentity.Identity, GetSelectedEventGroups());
        }

        /// <summary>
        /// Mask event ids found while using filter
        /// </summary>
        internal void MaskEventIds() => eventFilterProvider.MaskIds(view.ScopeIdentity.Identity, GetEventIds(CurrentSelectedItems()));

        /// <summary>
        /// Unmask event ids found while using filter
        /// </summary>
        internal void UnmaskEventIds() => eventFilterProvider.UnmaskIds(view.ScopeIdentity.Identity, GetEventIds(CurrentSelectedItems()));

        /// <summary>
        /// Called when retrieval is switched on or off. When switched on, it compares the session
        /// last kept on screen with the current primary instance, or Empty when there is none. If
        /// they differ, it clears the list and queues a full reload; if they match, it only
        /// reselects. When switched off, a primary session whose state is neither Undefined nor
        /// Loading is remembered and its list is left as is; otherwise the list is cleared and the
        /// remembered id reset. Example: off while session A is loaded keeps A, back on with A only
        /// reselects, and back on with B reloads.
        /// </summary>
        private void ProcessNotifyShouldRetrieveDataChangedWork(bool shouldRetrieveData)
        {
            this.shouldRetrieveData = shouldRetrieveData;

            // Both the container and its primary session may be null; either case gives Empty for
            // the comparison below.
            var primarySession = compositeSessionContainerController?.PrimaryCompositeSession;
            var instanceIdentifier = primarySession?.InstanceIdentifier ?? CompositeSessionIdentifier.Empty;
            if (this.shouldRetrieveData)
            {
                if (lastHistoricSessionRetrievedDataFor != instanceIdentifier)
                {
                    ClearDisplay();
                    UpdateUi(true);
                }
                else
                {
                    SelectEventClosestToCurrentTime();
                }
            }
            else // Live editing
            {
                if (primarySession is not null
                    && primarySession.State != SessionState.Undefined
                    && primarySession.State != SessionState.Loading)
                {
                    // Remembering the id here is what lets the on-branch keep this list instead of
                    // reloading it.
                    lastHistoricSessionRetrievedDataFor = instanceIdentifier;
                    return;
                }

                ClearDisplay();
                lastHistoricSessionRetrievedDataFor = CompositeSessionIdentifier.Empty;
            }
        }

        /// <summary>
        /// Always stores the new container so later work uses it, even while updates are
        /// suppressed. Only when the display should update does it recompute the live flag, clear
        /// the list and queue a full reload.
        /// </summary>
        private void ProcessCompositeSessionContainerChangedWork(ICompositeSessionContainerController controller)
        {
            compositeSessionContainerController = controller;

            if (!ShouldDisplayUpdate())
            {
                return;
            }

            pannerIsLive = IsSessionLive(compositeSessionContainerController);
            ClearDisplay();
            UpdateUi(true);
        }

        private void ProcessSelectEventClosestToCurrentTimeWork()
        {
            SelectEventClosestToCurrentTime();
        }

        /// <summary>
        /// For every parameter controller, updates the parameter data of every event in a snapshot
        /// of the collection; both loops are parallel, so per-event updates for different
        /// parameters can run at the same time.
        /// </summary>
        private void ProcessUpdateEventParameterDataWork(IParameterSetController controller)
        {
            IReadOnlyList<IParameterController> parameterControllersCount = controller.ParameterControllers;
            List<IEventDataItemViewModel> events = EventDataCollection.ToList();

            System.Threading.Tasks.Parallel.ForEach(parameterControllersCount, parameter =>
            {
                System.Threading.Tasks.Parallel.ForEach(events, e => { e.EventData.UpdateParameterData(parameter); });
            });
        }

        /// <summary>
        /// Clears the list and recomputes the live flag before anything else. It then stops if the
        /// primary instance id has not changed or if there is no primary session; the clear queued
        /// above still runs in either case. Only a new, non-null instance refreshes the parameter
        /// column data and queues a full reload.
        /// </summary>
        private void ProcessPrimarySessionChangedWork()
        {
            ClearDisplay();

            var compositeSessionController = compositeSessionContainerController;
            PrintPrimarySession(compositeSessionController);

            pannerIsLive = IsSessionLive(compositeSessionController);

            if (primarySessionInstanceIdentifier == compositeSessionController?.PrimaryCompositeSession?.InstanceIdentifier)
            {
                return;
            }

            primarySessionInstanceIdentifier = compositeSessionController?.PrimaryCompositeSession?.InstanceIdentifier;

            if (!primarySessionInstanceIdentifier.HasValue)
            {
                return;
            }

            EventDisplayColumnController.UpdateParameterControllerData();

            UpdateUi(true);
        }

        /// <summary>
        /// Runs on the task pool. With refreshRequired set, it reloads the primary session's sorted
        /// events from the provider into the cache, and an empty result stops the update with the
        /// displayed list untouched. Without it, the cached items are reused. Either path ends by
        /// queuing the dispatcher work that rebuilds the list from the cache.
        /// </summary>
        private void ProcessUpdateEventDataAndDisplayWork(bool refreshRequired)
        {
            ICompositeSessionController primarySessionController = compositeSessionContainerController?.PrimaryCompositeSession;
            if (primarySessionController is null)
            {
                return;
            }

            if (refreshRequired)
            {
                var sortedEventData = GetSessionEventItemsFromEventDataProvider(primarySessionController);
                if (sortedEventData.Count == 0)
                {
                    return;
                }

                eventDataItemCache.AddItems(sortedEventData);
            }

            UpdateUiWithCachedItems();
        }

        /// <summary>
        /// Queues the data update and then a reselection; both are separate work items, so the
        /// reselection goes through its own filter when it is processed.
        /// </summary>
        private void ProcessUpdateDisplayWithFilteredEventCollectionWork(bool refresh)
        {
            workQueue.Enqueue(UpdateEventDataAndDisplayWorkId, refresh);
            SelectEventClosestToCurrentTime();
        }

        /// <summary>
        /// Used after a single new event arrives: appends the cache's recently added items and then
        /// reselects.
        /// </summary>
        private void ProcessUpdateInLiveModeWork()
        {
            UpdateInLiveMode();
            SelectEventClosestToCurrentTime();
        }

        /// <summary>
        /// Decides whether a reselection request runs. It is discarded when the list is empty, when
        /// there is no primary session, or once right after this controller moved the point itself.
        /// That last case keeps the row chosen with the arrow keys instead of re-deriving it from
        /// the new point. The flag is only consumed when the list is non-empty.
        /// </summary>
        private ProcessorFilterResult FilterSetSelectedEventAtCurrentPoint()
        {
            if (EventDataCollection.Count == 0)
            {
                return ProcessorFilterResult.Discard;
            }

            if (updatedDataPoint)
            {
                updatedDataPoint = false;
                return ProcessorFilterResult.Discard;
            }

            var compositeSessionController = compositeSessionContainerController;
            if (compositeSessionController?.PrimaryCompositeSession is null || !IsPrimaryCompositeSessionAvailable(compositeSessionController))
            {
                return ProcessorFilterResult.Discard;
            }

            return ProcessorFilterResult.Process;
        }

        private void ProcessSetSelectedEventAtCurrentPointWork()
        {
            SetSelectedEventAtCurrentPoint();
        }

        /// <summary>
        /// Only the first grid is kept; later loaded notifications are ignored once a DataGrid has
        /// been stored. An argument that is not a DataGrid leaves the field null, so a later call
        /// can still set it. Parameter columns are initialised only after a grid is captured.
        /// </summary>
        private void ProcessOnDataGridLoadedWork(object obj)
        {
            if (dataGrid is not null)
            {
                return;
            }

            dataGrid = obj as DataGrid;

            EventDisplayColumnController.InitializeParameterColumns();
        }

        /// <summary>
        /// These three handlers apply a column change to every event in a snapshot of the
        /// collection, in parallel.
        /// </summary>
        private void ProcessAddEventParameterDataWork(ParameterColumnViewModel newParameterColumnItem)
        {
            Parallel.ForEach(EventDataCollection.ToList(), eventDataItem => { eventDataItem.EventData.AddParameterData(newParameterColumnItem); });
        }

        private void ProcessClearColumnDataWork()
        {
            Parallel.ForEach(EventDataCollection.ToList(), eventDataItem => { eventDataItem.EventData.ClearParameterData(); });
        }

        private void ProcessRemoveColumnData(ParameterColumnViewModel parameterColumnInfo)
        {
            Parallel.ForEach(EventDataCollection.ToList(), eventDataItem => { eventDataItem.EventData.RemoveParameterData(parameterColumnInfo); });
        }

        /// <summary>
        /// Clears the cache before the bound collection so a later rebuild from the cache does not
        /// bring back old items.
        /// </summary>
        private void ProcessClearEventsWork()
        {
            eventDataItemCache?.Clear();

            EventDataCollection.Clear();
        }

        /// <summary>
        /// Runs on the dispatcher. It needs the display to be updating and a primary session to be
        /// available, and then only acts while the panner is playing or the session is Loaded. It
        /// selects the last event at or before the session's current point.
        /// </summary>
        private void ProcessUpdateDataPointedChangedOnDispatcherWork()
        {
            var compositeSessionController = compositeSessionContainerController;
            if (!ShouldDisplayUpdate() || !IsPrimaryCompositeSessionAvailable(compositeSessionController))
            {
                return;
            }

            if (compositeSessionController.PannerState() != PanningState.Playing
                && compositeSessionController.PrimaryCompositeSession.State != SessionState.Loaded)
            {
                return;
            }

            var eventData = GetEventDataToSelect(compositeSessionController.PrimaryCompositeSession.Point, EventDataCollection);
            SetSelectedItem(eventData);
        }

        /// <summary>
        /// Appends only the cache's recently added items, in the order returned, instead of
        /// rebuilding the whole list. The newest appended item is selected only while the panner is
        /// live, so a paused user keeps their row.
        /// </summary>
        private void ProcessUpdateEventsAndSelectLastEventWork()
        {
            var newItems = eventDataItemCache.GetRecentlyAddedItems();

            if (newItems.Count == 0)
            {
                return;
            }

            var lastItem = newItems.Last();

            newItems.ForEach(x => EventDataCollection.Add(x));

            if (pannerIsLive)
            {
                SetSelectedItem(lastItem);
            }
        }

        /// <summary>
        /// Replaces the whole collection with the cache's sorted items. Without a current point,
        /// from a missing container or primary session, it returns before touching the collection.
        /// When live it selects the last item; otherwise it selects the last item at or before the
        /// point.
        /// </summary>
        private void ProcessClearAndUpdateEventsWork()
        {
            var sortedItems = eventDataItemCache.GetSortedItemsAndItemToSelect().EventDataItems;

            long? time = compositeSessionContainerController?.PrimaryCompositeSession?.Point;

            if (time == null) return;

            pannerIsLive = IsSessionLive(compositeSessionContainerController);

            var eventDataToSelect = !pannerIsLive ? GetEventDataToSelect(time.Value, sortedItems) : sortedItems.LastOrDefault();

            EventDataCollection.ClearAndAddRange(sortedItems);

            SetSelectedItem(eventDataToSelect);
        }

        /// <summary>
        /// Moves the session point to the chosen event's time. A live panner is paused first. Times
        /// outside the session are ignored. A time strictly inside the timebase only moves the
        /// point. A time outside it recentres a window of the same width on the event, adds 1000000
        /// to the start, clamps both ends to the session and then sets the point. A time exactly on
        /// a timebase edge matches neither branch and leaves everything unchanged.
        /// </summary>
        private void ProcessSetTimebaseFromTimestampWork(ICompositeSessionContainerController compositeSessionContainerController, IEventDataItemViewModel eventData)
        {
            if (eventData?.EventData == null)
            {
                return;
            }

            long timestamp = eventData.EventData.TimeInNS;
            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            ICompositeSessionController compositeSessionController = compositeSessionContainerController.PrimaryCompositeSession;
            if (IsSessionLive(compositeSessionContainerController))
            {
                compositeSessionContainerController.PausePanner();
            }

            // Store off safely
            long sessionStart = compositeSessionController.StartTime;
            long sessionEnd = compositeSessionController.EndTime;

            // Store off safely
            IDataRange timebase = compositeSessionController.Timebase;
            long timebaseStart = timebase.Start;
            long timebaseEnd = timebase.End;

            // Don't go outside of session boundaries
            if (timestamp < sessionStart || timestamp > sessionEnd)
            {
                return;
            }

            // updatedDataPoint is set before SetPoint so the reselection request that can follow
            // is discarded once by FilterSetSelectedEventAtCurrentPoint.
            if (timestamp > timebaseStart && timestamp < timebaseEnd)
            {
                updatedDataPoint = true;
                compositeSessionController.SetPoint(timestamp, false);
                return;
            }

            if (timestamp < timebaseStart || timestamp > timebaseEnd)
            {
                // Example: timebase 10000000000 to 20000000000, event at 25000000000 and session
                // end 30000000000. The width is 10000000000, so the new start is 20000000000 plus
                // 1000000 = 20001000000 and the new end is 30000000000, which is within the
                // session.
                long timebaseDifference = timebaseEnd - timebaseStart;
                long newStart = timestamp - (timebaseDifference / 2);
                long newEnd = timestamp + (timebaseDifference / 2);
                newStart += 1000000L;
                // snap to complete coverage (timespan changes) if needed
                if (newStart < sessionStart)
                {
                    newStart = sessionStart;
                }
                if (newEnd > sessionEnd)
                {
                    newEnd = sessionEnd;
                }
                updatedDataPoint = true;
                // The timebase is set before the point so the point lands inside the new window.
                compositeSessionController.SetTimebase(newStart, newEnd, true);
                compositeSessionController.SetPoint(timestamp, false);
            }
        }

        /// <summary>
        /// Converts the chosen refresh rate into the throttler's interval.
        /// </summary>
        private void ProcessSetUpdateFrequencyHertzWork(Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz value)
        {
            workThrottler.UpdateInterval = value.ConvertToTimeSpan();
        }

        /// <summary>
        /// Rebuilds the filter from the grouped filters, the priorities excluded by the current
        /// tab, and the extra filter flag that is set when tab index 4 is selected. It then queues
        /// a full reload so that items are filtered again.
        /// </summary>
        private void ProcessUpdateFilterAndScheduleEventDataUpdateWork()
        {
            var useExtraFilter = CurrentFilter;
            eventDataFilterService.UpdateFilter(CurrentEventFilters, GetEventPrioritiesToExclude(), useExtraFilter);
            UpdateUi(true);
        }

        /// <summary>
        /// A tab change alters the priority exclusion and the extra filter flag, so the filter is
        /// rebuilt through a queued item rather than in place.
        /// </summary>
        private void ProcessSetTabControlSelectedIndexWork(int selectedIndex)
        {
            tabControlSelectedIndex = selectedIndex;

            // Schedule a task to update the data
            workQueue.Enqueue(UpdateFilterAndScheduleEventDataUpdateWorkId);
        }

        /// <summary>
        /// The colour, font family and font size values are also stored in fields, but the cache is
        /// what applies them to the items.
        /// </summary>
        private void ProcessSetEnablePriorityBasedColouringHighWork(bool value)
        {
            enablePriorityBasedColouringHigh = value;
            eventDataItemCache.UpdateBackgroundColor(EventPriority.High, value);
        }

        private void ProcessSetEnablePriorityBasedColouringLowWork(bool value)
        {
            enablePriorityBasedColouringLow = value;
            eventDataItemCache.UpdateBackgroundColor(EventPriority.Low, value);
        }

        private void ProcessSetEnablePriorityBasedColouringMediumWork(bool value)
        {
            enablePriorityBasedColouringMedium = value;
            eventDataItemCache.UpdateBackgroundColor(EventPriority.Medium, value);
        }

        private void ProcessSetEventTextFontFamilyWork(string value)
        {
            eventTextFontFamily = value;
            eventDataItemCache.UpdateFontFamily(value);
        }

        private void ProcessSetEventTextFontSizeWork(int value)
        {
            eventTextFontSize = value;
            eventDataItemCache.UpdateFontSize(value);
        }

        /// <summary>
        /// Changing which fields the search matches requires a full reload, so items are filtered
        /// again with the new rule.
        /// </summary>
        private void ProcessSetIncludeEventIdInSearchStringWork(bool value)
        {
            includeEventIdInSearchString = value;
            workQueue.Enqueue(UpdateDisplayWithFilteredEventCollectionWorkId, true);
        }

        private void ProcessSetIncludeGroupNameInSearchStringWork(bool value)
        {
            includeGroupNameInSearchString = value;
            workQueue.Enqueue(UpdateDisplayWithFilteredEventCollectionWorkId, true);
        }

        private void ProcessSetPannerIsLiveWork(bool value)
        {
            pannerIsLive = value;
        }

        /// <summary>
        /// Passes false, so the update does not fetch from the provider again; it rebuilds the list
        /// from the cached items.
        /// </summary>
        private void ProcessSetSearchTextWork(string value)
        {
            searchText = value;
            UpdateUi(false);
        }

        /// <summary>
        /// This value is the starting row for the arrow-key handler; it is only stored here.
        /// </summary>
        private void ProcessSetSelectedIndexWork(int value)
        {
            selectedIndex = value;
        }

        private void ProcessSetSelectEventWhenPanningWork(bool value)
        {
            selectEventWhenPanning = value;
        }

        /// <summary>
        /// Ignores notifications for any session other than the current primary one, by key. It
        /// then reads the full sorted event list for that session from the provider, not only the
        /// items in the notification. It adds them to the cache and queues a full reload.
        /// </summary>
        private void ProcessEventDataProcessedWork(SessionEventDataArgs sessionEventDataArgs)
        {
            // Make sure the composite session is what we think it is/wanted
            var compositeSession = compositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSession is null || !compositeSession.Key.Equals(sessionEventDataArgs.compositeSessionController.Key))
            {
                return;
            }

            var eventItems = GetSessionEventItemsFromEventDataProvider(compositeSession);

            if (eventItems.Count == 0)
            {
                return;
            }

            // Add all received events
            eventDataItemCache.AddItems(eventItems);

            UpdateUi(true);
        }

        /// <summary>
        /// Handles a single new event for the current primary session. It stops when the display is
        /// not updating, the notification has no new item, or the cache's Add returns null.
        /// Otherwise it queues the live-mode append instead of a full rebuild.
        /// </summary>
        private void ProcessEventDataUpdatedWork(SessionEventDataArgs sessionEventDataArgs)
        {
            if (!ShouldDisplayUpdate())
            {
                return;
            }

            // Make sure the composite session is what we think it is/wanted
            var compositeSession = compositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSession is null || !compositeSession.Key.Equals(sessionEventDataArgs.compositeSessionController.Key))
            {
                return;
            }

            // If a new event item was provided, add it to the collection and update the UI
            var sessionEventItem = sessionEventDataArgs.NewEventItem;
            if (sessionEventItem is null)
            {
                return;
            }

            if (eventDataItemCache.Add(sessionEventItem) == null)
            {
                return;
            }

            workQueue.Enqueue(UpdateInLiveModeWorkId);
        }

        /// <summary>
        /// An empty FilterId applies the change to every display; otherwise only this display's
        /// scope reacts. The filters are read again from the provider rather than taken from the
        /// arguments.
        /// </summary>
        private void ProcessEventFilterChangedWork(FilteredArgs e)
        {
            if (e.FilterId == string.Empty || e.FilterId == view.ScopeIdentity.Identity)
            {
                var filterResult = eventFilterProvider.GetGroupedFiltersToUseFor(view.ScopeIdentity.Identity);
                CurrentEventFilters = filterResult.GroupIdsToFilters;
                view.FilterIsApplied = CurrentEventFilters.Count > 0;
                view.FilterIsSyncedToGlobal = filterResult.SyncedToGlobal;

                // Schedule a task to update the data
                workQueue.Enqueue(UpdateFilterAndScheduleEventDataUpdateWorkId);
            }
        }

        /// <summary>
        /// Handles plain Up and Down only; other keys and Ctrl or Shift combinations return before
        /// the try block and are not suppressed. The new row is one above or below selectedIndex,
        /// clamped at 0 and dropped at or past the end. Instead of selecting it, the handler queues
        /// a move of the session point to that event's time. The finally block suppresses the key
        /// even when no move is queued. Example: index 0 with Up gives 0; the last index with Down
        /// gives Count, which returns.
        /// </summary>
        private void ProcessPreviewKeyHandlerWork(KeyInputInfo e)
        {
            if (e.Key is not Key.Up and not Key.Down)
            {
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                return;
            }

            try
            {
                int newIndex = selectedIndex;
                if (e.Key == Key.Up)
                {
                    newIndex--;
                }

                if (e.Key == Key.Down)
                {
                    newIndex++;
                }

                if (newIndex < 0)
                {
                    newIndex = 0;
                }

                int eventDataCount = EventDataCollection.Count;
                if (eventDataCount == 0 || newIndex >= eventDataCount)
                {
                    return;
                }

                workQueue.Enqueue(SetTimebaseFromTimestampWorkId, compositeSessionContainerController, EventDataCollection.ElementAt(newIndex));
            }
            finally
            {
                e.IsSuppressed = true;
            }
        }

        /// <summary>
        /// Clears the list only when the container no longer has a primary session available.
        /// </summary>
        private void ProcessSessionServiceCompositeSessionUnloadedWork()
        {
            if (!ShouldDisplayUpdate())
            {
                return;
            }

            var compositeSessionController = compositeSessionContainerController;
            if (!IsPrimaryCompositeSessionAvailable(compositeSessionController))
            {
                ClearDisplay();
            }
        }

        /// <summary>
        /// The cache receives the font and colouring fields at their default values, because no
        /// setter has run yet; the setter work items later push the real values into the cache.
        /// </summary>
        private void Initialise()
        {
            eventDataFilterService = new EventDataFilterService();
            EventDisplayColumnController = new EventDisplayParameterColumnController(parameterSetProvider, view, logger);
            eventDataItemCache = new EventDataItemCache(EventDisplayColumnController, Filter, eventTextFontFamily, eventTextFontSize,
                enablePriorityBasedColouringLow, enablePriorityBasedColouringMedium, enablePriorityBasedColouringHigh);
            InitializeEventDataCollection();
        }

        /// <summary>
        /// A session counts as live when a primary session is available and its state is Undefined.
        /// </summary>
        private bool IsSessionLive(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return IsPrimaryCompositeSessionAvailable(compositeSessionContainerController)
                && compositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Undefined;
        }

        /// <summary>
        /// Each priority tab excludes the other two priorities; for example, the High tab excludes
        /// Medium and Low. Any other tab index excludes none.
        /// </summary>
        private EventPriority GetEventPrioritiesToExclude()
        {
            return tabControlSelectedIndex switch
            {
                (int)EventFilterTab.High => EventPriority.Medium | EventPriority.Low,
                (int)EventFilterTab.Medium => EventPriority.High | EventPriority.Low,
                (int)EventFilterTab.Low => EventPriority.High | EventPriority.Medium,
                _ => EventPriority.None
            };
        }

        /// <summary>
        /// An item is shown only if it passes both the search text and the filter service; this is
        /// the predicate handed to the cache in Initialise.
        /// </summary>
        private bool Filter(IEventDataItemViewModel eventDataItemViewModel)
        {
            return ApplyTextFilter(eventDataItemViewModel) && eventDataFilterService.ApplyFilter(eventDataItemViewModel);
        }

        /// <summary>
        /// Blank or whitespace-only search text matches everything. Otherwise the search is a
        /// case-insensitive substring test on the group name and event id, each only when its
        /// option is on, and always on the description. For example, "brake" with group search on
        /// matches the group "Brakes".
        /// </summary>
        private bool ApplyTextFilter(IEventDataItemViewModel eventDataItemViewModel)
        {
            if (string.IsNullOrEmpty(searchText) || string.IsNullOrWhiteSpace(searchText))
            {
                return true;
            }

            if (includeGroupNameInSearchString && eventDataItemViewModel.EventData.GroupName.ToLower().Contains(searchText.ToLower()))
            {
                return true;
            }

            if (includeEventIdInSearchString && eventDataItemViewModel.EventData.EventId.ToLower().Contains(searchText.ToLower()))
            {
                return true;
            }

            return eventDataItemViewModel.EventData.Description.ToLower().Contains(searchText.ToLower());
        }

        /// <summary>
        /// Queues the dispatcher work that empties both the cache and the bound collection.
        /// </summary>
        private void ClearDisplay()
        {
            workQueue.Enqueue(ClearEventsWorkId);
        }

        private List<IEventDataItemViewModel> CurrentSelectedItems()
        {
            return SelectedItems ?? new List<IEventDataItemViewModel>();
        }

        /// <summary>
        /// Scans from the end and returns the last item whose time is at or before the timestamp,
        /// or any item without EventData met first. If every item is later, the first item is
        /// returned, and an empty list gives null. Example: times 1, 5 and 9 with timestamp 6 give
        /// 5; timestamp 0 gives 1.
        /// </summary>
        private IEventDataItemViewModel GetEventDataToSelect(long timestamp, IList<IEventDataItemViewModel> eventDataItemList)
        {
            if (eventDataItemList.Count == 0)
            {
                return null;
            }

            for (int i = eventDataItemList.Count - 1; i >= 0; i--)
            {
                var eventDataViewModel = eventDataItemList[i];
                if (eventDataViewModel.EventData == null
                    || eventDataViewModel.EventData.TimeInNS <= timestamp)
                {
                    return eventDataViewModel;
                }
            }

            return eventDataItemList.ElementAt(0);
        }

        /// <summary>
        /// Groups event ids by group name; the HashSet collapses repeated ids within a group.
        /// </summary>
        private Dictionary<string, ISet<string>> GetEventIds(IEnumerable<IEventDataItemViewModel> eventDataList)
        {
            var eventIds = new Dictionary<string, ISet<string>>();

            var selectedItems = eventDataList.Select(selectedItem => selectedItem.EventData);
            foreach (var item in selectedItems)
            {
                if (!eventIds.ContainsKey(item.GroupName))
                {
                    eventIds.Add(item.GroupName, new HashSet<string>());
                }

                eventIds[item.GroupName].Add(item.EventId);
            }

            return eventIds;
        }

        /// <summary>
        /// Collects distinct group names from the selected rows for masking and unmasking.
        /// </summary>
        private HashSet<string> GetSelectedEventGroups()
        {
            var groups = new HashSet<string>();

            CurrentSelectedItems().ForEach(item => groups.Add(item.EventData.GroupName));

            return groups;
        }

        /// <summary>
        /// Materialises the provider's sorted events so the caller can check Count and hand the
        /// list to the cache.
        /// </summary>
        private List<SessionEventItem> GetSessionEventItemsFromEventDataProvider(ICompositeSessionController primarySessionController)
        {
            return eventDataProvider.GetSortedEventDataForCompositeSession(primarySessionController.Key).ToList();
        }

        /// <summary>
        /// The default view of this collection is what the grid displays, and SetSelectedItem looks
        /// up row indexes in it.
        /// </summary>
        private void InitializeEventDataCollection()
        {
            EventDataCollection = new DeferredNotificationObservableCollection<IEventDataItemViewModel>();
            view.EventDataCollectionView = CollectionViewSource.GetDefaultView(EventDataCollection);
        }

        private bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return compositeSessionContainerController != null && compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
        }

        private void PrintPrimarySession(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController is null)
            {
                logger.Information("CompositeSessionContainerController is null. No primary session");
                return;
            }

            if (compositeSessionContainerController.PrimaryCompositeSession is null)
            {
                logger.Information("CompositeSessionContainerController.PrimaryCompositeSession is null. No primary session");
                return;
            }

            logger.Information($"Current Primary Session is: {compositeSessionContainerController.PrimaryCompositeSession.Identifier}, Identifier: {compositeSessionContainerController.PrimaryCompositeSession.InstanceIdentifier}");
        }

        /// <summary>
        /// These helpers only enqueue work, so callers on any thread hand the real work to the
        /// processor registered for that id.
        /// </summary>
        private void SelectEventClosestToCurrentTime()
        {
            workQueue.Enqueue(SetSelectedEventAtCurrentPointWorkId);
        }

        private void UpdateUi(bool refreshRequired)
        {
            workQueue.Enqueue(UpdateDisplayWithFilteredEventCollectionWorkId, refreshRequired);
        }

        private void SetSelectedEventAtCurrentPoint()
        {
            workQueue.Enqueue(UpdateDataPointedChangedOnDispatcherWorkId);
        }

        /// <summary>
        /// Does nothing without an item or a grid. When selecting while panning is off and the
        /// panner is fast-forwarding or rewinding, or the left mouse button is down, it only
        /// scrolls the item into view. Otherwise it selects the item's index in the collection
        /// view; an item that is not in the view gives -1, and the selection is left unchanged.
        /// </summary>
        private void SetSelectedItem(IEventDataItemViewModel eventData)
        {
            if (eventData == null || dataGrid == null)
            {
                return;
            }

            if (selectEventWhenPanning == false)
            {
                bool scrollToEvent = (compositeSessionContainerController.PannerState() == PanningState.FastForwarding ||
                    compositeSessionContainerController.PannerState() == PanningState.Rewinding ||
                    Mouse.LeftButton == MouseButtonState.Pressed);
                if (scrollToEvent)
                {
                    dataGrid.ScrollIntoView(eventData);
                    return;
                }
            }

            int selectedIndex = ((CollectionView)view.EventDataCollectionView).IndexOf(eventData);
            if (selectedIndex != -1)
            {
                dataGrid.SelectedIndex = selectedIndex;
            }
        }

        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return ShouldDisplayUpdate() && IsPrimaryCompositeSessionAvailable(compositeSessionContainerController);
        }

        /// <summary>
        /// Updates are processed only while the controller is not disposed and retrieval is
        /// switched on; both the filter delegates and several handlers check this.
        /// </summary>
        private bool ShouldDisplayUpdate()
        {
            return !IsDisposed && shouldRetrieveData;
        }

        private ProcessorFilterResult FilterShouldDisplayUpdate() => ShouldDisplayUpdate() ? ProcessorFilterResult.Process : ProcessorFilterResult.Discard;

        private void UpdateInLiveMode()
        {
            workQueue.Enqueue(UpdateEventsAndSelectLastEventWorkId);
        }

        private void UpdateUiWithCachedItems()
        {
            workQueue.Enqueue(ClearAndUpdateEventsWorkId);
        }

        /// <summary>
        /// The three provider handlers only forward the arguments to the queue, so the actual
        /// processing happens later under the registered processors.
        /// </summary>
        private void HandleEventDataProcessed(object sender, SessionEventDataArgs sessionEventDataArgs)
        {
            workQueue.Enqueue(EventDataProcessedWorkId, sessionEventDataArgs);
        }

        private void HandleEventDataUpdated(object sender, SessionEventDataArgs sessionEventDataArgs)
        {
            workQueue.Enqueue(EventDataUpdatedWorkId, sessionEventDataArgs);
        }

        private void HandleEventFilterChanged(object sender, FilteredArgs e)
        {
            workQueue.Enqueue(EventFilterChangedWorkId, e);
        }
    }
}
