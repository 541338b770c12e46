/*
 * Turns requests for waveform data into refresh calls on parameter set controllers, driven by a
 * signal queue that the owner advances by calling Update. Public methods, property setters and
 * most event handlers only enqueue signals into that queue, and all of them work against one
 * shared DataRequestsUpdateContext. After each queue update, OnPostUpdate either processes
 * parameter sets at once (when ProcessNow is set) or runs the throttled path. On the throttled
 * path, background tasks check the session and timebase and queue a cloned request payload, and
 * the parameter sets then get either a full refresh or a partial backfill refresh. Results from
 * parameter controllers are passed on through DataResultChanged, filtered in generic x-axis mode
 * against the requests stored in the context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    /// <summary>
    /// Subscribes to the parameter set provider and performance settings in the constructor and
    /// unsubscribes in OnDisposeManagedResources, so the two lists of handlers must be kept in step
    /// when either changes.
    /// </summary>
    internal sealed class DataRequestsManager : DisposableBase, IDataRequestsManager
    {
        #region Fields

        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IDisplayCache displayCache;
        private readonly IEventDataService eventDataService;
        private readonly ILogger logger;
        private readonly IParameterSetProvider parameterSetProvider;
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;
        private readonly ISessionValidator sessionValidator;
        /// <summary>
        /// Created with OnPostUpdate as its post-update action, so every Update call ends in
        /// OnPostUpdate after the queued signals have been handled.
        /// </summary>
        private readonly ISignalQueueService<DataRequestsUpdateContext> signalQueueService;
        private readonly ITimebaseValidator timebaseValidator;

        /// <summary>
        /// The single context passed to every signal and processing step; it holds the parameter
        /// set controllers, per-set request details, pending set ids, stored generic x-axis
        /// requests, the validated request data and the in-flight task ids.
        /// </summary>
        private readonly DataRequestsUpdateContext updateContext;
        /// <summary>
        /// Scratch list of set ids for one processing pass; both parameter-set processing methods
        /// clear it at their start, so its contents are only valid during a single call.
        /// </summary>
        private readonly List<Guid> parameterSetIdsToMakeRequestsFor = new List<Guid>();

        /// <summary>
        /// Backfill interval in milliseconds, read once in the constructor and replaced whenever
        /// the performance settings raise MaximumUpdateIntervalsChanged.
        /// </summary>
        private int backfillDataRequestsUpdateIntervalMilliseconds;
        /// <summary>
        /// Time of the last backfill or full refresh; it starts at default(DateTime), so the first
        /// pass of ProcessDataRequestsForParameterSets always sees the backfill interval as
        /// elapsed.
        /// </summary>
        private DateTime lastBackfillRequest;
        /// <summary>
        /// Counts the passes in which the backfill interval had elapsed; it is never reset here and
        /// feeds GetHighestBitWhichHasChanged to size the partial window.
        /// </summary>
        private int partialRequestExpiryCount;

        #endregion

        #region Constructors and Destructor

        public DataRequestsManager(
            ISessionValidator sessionValidator,
            IParameterSetProvider parameterSetProvider,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ITimebaseValidator timebaseValidator,
            IDisplayCache displayCache,
            IXAxisMappingInstance xAxisMappingInstance,
            IEventDataService eventDataService,
            IPerformanceSettingsProvider performanceSettingsProvider,
            ITimeProvider timeProvider,
            ILogger logger)
        {
            this.sessionValidator = sessionValidator;
            this.parameterSetProvider = parameterSetProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.timebaseValidator = timebaseValidator;
            this.displayCache = displayCache;
            this.eventDataService = eventDataService;
            this.performanceSettingsProvider = performanceSettingsProvider;
            this.logger = logger;
            // Only the starting value; PerformanceSettingsProviderMaximumUpdateIntervalsChanged
            // keeps it current afterwards.
            this.backfillDataRequestsUpdateIntervalMilliseconds =
                this.performanceSettingsProvider.GetBackfillDataRequestsUpdateInterval();

            this.updateContext = new DataRequestsUpdateContext(timeProvider)
            {
                XAxisMappingInstance = xAxisMappingInstance
            };

            // The post-update action ties the queue to this class: each signalQueueService.Update
            // ends by calling OnPostUpdate with the same context.
            this.signalQueueService = new SignalQueueService<DataRequestsUpdateContext>(
                postUpdateAction: OnPostUpdate);

            this.parameterSetProvider.ParameterSetControllerAdded += this.HandleParameterSetControllerAddedToParameterSetProvider;
            this.parameterSetProvider.ParameterSetControllerRemoved += this.HandleParameterSetControllerRemovedFromParameterSetProvider;
            this.parameterSetProvider.ParameterControllerAdded += this.HandleParameterControllerAddedToParameterSetProvider;
            this.parameterSetProvider.ParameterControllerRemoved += this.HandleParameterControllerRemovedFromParameterSetProvider;
            this.performanceSettingsProvider.MaximumUpdateIntervalsChanged += this.PerformanceSettingsProviderMaximumUpdateIntervalsChanged;

            // Controllers that already exist are put straight into the context here, while ones
            // added later reach the context through the AddParameterSetController signal.
            foreach (var parameterSetController in this.parameterSetProvider.ParameterSetControllers)
            {
                parameterSetController.RefreshCompleted += this.HandleParameterSetRefreshCompleted;
                this.updateContext.ParameterSetControllers.Add(parameterSetController.InstanceIdentifier, parameterSetController);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised synchronously from HandleParameterControllerDataResultChanged, on whatever thread
        /// the parameter controller raises its own event, while the data result is still locked.
        /// </summary>
        public event EventHandler<DataResultChangedEventArgs> DataResultChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter only enqueues a DataRequestsMaxUpdateIntervalChanged signal, so the getter
        /// returns the old context value until the queue has handled that signal.
        /// </summary>
        public TimeSpan DataRequestsMaximumUpdateInterval
        {
            get
            {
                return this.updateContext.DataRequestsMaxUpdateInterval;
            }
            set
            {
                this.signalQueueService.Enqueue(new DataRequestsMaxUpdateIntervalChanged(value));
            }
        }

        /// <summary>
        /// Read by CanDoPartialRequest, by the request flags and by the background task in
        /// ProcessDataRequests; when true, partial requests are never made.
        /// </summary>
        public bool IsLeftToRight { get; set; }

        public int ThrottleDataRequestsCurrentInterval
        {
            get
            {
                // Casting TotalMilliseconds to int truncates, so an interval of 16.7 ms reads back
                // as 16.
                return (int)this.updateContext.DataRequestsThrottler.UpdateInterval.TotalMilliseconds;
            }
            set
            {
                // Like the other setters, this only queues the change; the throttler picks it up
                // when the signal is processed.
                this.signalQueueService.Enqueue(new DataRequestsUpdateInterval(value));
            }
        }

        public IXAxisMappingInstance XAxisMappingInstance
        {
            get
            {
                return this.updateContext.XAxisMappingInstance;
            }
            set
            {
                this.signalQueueService.Enqueue(new XAxisMappingInstanceChanged(value));
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Queued like everything else, so pending updates are cleared in order with signals that
        /// came before it.
        /// </summary>
        public void ClearPendingUpdates()
        {
            this.signalQueueService.Enqueue<ClearDataRequestsQueue>();
        }

        /// <summary>
        /// Also called from the background task in ProcessDataRequests to queue a retry when the
        /// session or timebase is not ready.
        /// </summary>
        public void MakeDataRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.signalQueueService.Enqueue(new MakeDataRequests(compositeSessionContainerController));
        }

        /// <summary>
        /// Differs from the private MakeDataRequestsForParameterSetControllers only in passing true
        /// to the signal instead of false.
        /// </summary>
        public void MakeDataRequestsForParameterSetControllersNow(ValidatedRequestData lastKnownRequestData)
        {
            // lastKnownRequestData can be null in some cases, happens occasionally in head lite mode
            if (lastKnownRequestData == null)
            {
                return;
            }

            // A clone is queued rather than the caller's instance.
            var requestData = lastKnownRequestData.Clone();

            this.signalQueueService.Enqueue(new MakeDataRequestsForParameterSetControllers(requestData, true));
        }

        public void MakeLeftToRightDataRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.signalQueueService.Enqueue(new LeftToRightMakeDataRequests(compositeSessionContainerController));
        }

        /// <summary>
        /// The mode is stored before the queue update so that signal handlers, OnPostUpdate and
        /// HandleParameterControllerDataResultChanged all see the current mode.
        /// </summary>
        public void Update(TimeSpan elapsedTime, bool inGenericXAxisMode)
        {
            this.updateContext.InGenericXAxisMode = inGenericXAxisMode;
            this.signalQueueService.Update(this.updateContext, elapsedTime);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Queued requests are dropped first, then every controller still in the context loses its
        /// RefreshCompleted handler before the dictionary is cleared; after that the provider
        /// subscriptions made in the constructor are removed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.updateContext.ClearAllQueuedRequests();
            
            foreach (var parameterSetController in this.updateContext.ParameterSetControllers.Values)
            {
                parameterSetController.RefreshCompleted -= this.HandleParameterSetRefreshCompleted;
            }
            this.updateContext.ParameterSetControllers.Clear();

            this.performanceSettingsProvider.MaximumUpdateIntervalsChanged -= this.PerformanceSettingsProviderMaximumUpdateIntervalsChanged;
            this.parameterSetProvider.ParameterSetControllerAdded -= this.HandleParameterSetControllerAddedToParameterSetProvider;
            this.parameterSetProvider.ParameterSetControllerRemoved -= this.HandleParameterSetControllerRemovedFromParameterSetProvider;
            this.parameterSetProvider.ParameterControllerAdded -= this.HandleParameterControllerAddedToParameterSetProvider;
            this.parameterSetProvider.ParameterControllerRemoved -= this.HandleParameterControllerRemovedFromParameterSetProvider;
        }
        
        /// <summary>
        /// A partial refresh needs all of the following: valid cached data before the window, no
        /// pending full request, a window start later than the requested start, an unchanged sample
        /// interval compared with Is, time mode, right-to-left mode and a panner that is moving. If
        /// any one fails, a full RefreshAsync is made instead.
        /// </summary>
        private bool CanDoPartialRequest(long? earliestTimestampOfLatestValidData, DataRequestsUpdateContext context, long partialStartTime, double oldAxisInterval)
        {
            return earliestTimestampOfLatestValidData.HasValue && //any valid data?
                !context.FullRequestRequired &&
                partialStartTime > context.ValidatedRequestData.StartTime &&
                oldAxisInterval.Is(context.ValidatedRequestData.SampleInterval) &&
                context.ValidatedRequestData.InTimeMode && !this.IsLeftToRight &&
                this.parameterSetProvider.CompositeSessionContainerController.PannerState() == PanningState.Moving;
        }
        
        /// <summary>
        /// Key shared by the producer in the processing methods and the consumer in
        /// HandleParameterControllerDataResultChanged: the parameter's instance identifier and the
        /// request id joined by an underscore. Both sides must build it the same way or results are
        /// dropped.
        /// </summary>
        private static string GenerateUniqueRequestId(IParameterController paramController, Guid requestId)
        {
            return $"{paramController.InstanceIdentifier}_{requestId}";
        }
        
        /// <summary>
        /// value ^ (value + 1) sets exactly the bits that change when value is incremented, so the
        /// result is the count of trailing one bits plus one. For example, 3 ^ 4 = 7, log2(7) ≈
        /// 2.81 becomes 2, plus 1 gives 3; 4 ^ 5 = 1, log2(1) = 0, plus 1 gives 1.
        /// </summary>
        private static int GetHighestBitWhichHasChanged(int value)
        {
            return (int)Math.Log(value ^ (value + 1), 2) + 1;
        }
        
        /// <summary>
        /// DataResultChanged is attached only while the controller is available;
        /// HandleParameterControllerIsAvailableChanged and UnsubscribeFromParameterControllerEvents
        /// follow the same rule.
        /// </summary>
        private void HandleParameterControllerAddedToParameterSetProvider(object sender, ParameterControllerEventArgs args)
        {
            var parameterController = args.Parameter;

            if (parameterController.IsAvailable)
            {
                parameterController.DataResultChanged += this.HandleParameterControllerDataResultChanged;
            }

            parameterController.IsAvailableChanged += this.HandleParameterControllerIsAvailableChanged;
            parameterController.Disposed += this.HandleParameterControllerDisposed;
        }

        /// <summary>
        /// Every path that takes the lock releases it: the early return in generic mode sits inside
        /// the try, so the finally still calls Unlock.
        /// </summary>
        private void HandleParameterControllerDataResultChanged(object sender, EventArgs e)
        {
            var parameterController = (IParameterController)sender;

            // A null sender ends the call here; a sender of another type would already have thrown
            // at the cast.
            if (parameterController == null)
            {
                return;
            }

            // The result is locked for the whole time subscribers run, so DataResultChanged
            // handlers see a result that stays stable and must not keep it after returning.
            var dataResult = parameterController.GetDataResultLocked();
            try
            {
                if (dataResult != null)
                {
                    GenericXAxisDataRequest request = null;
                    
                    // In generic x-axis mode a result is passed on only if a matching
                    // GenericXAxisDataRequest was stored when the refresh was issued. TryRemove
                    // consumes that entry, so a second result for the same key is dropped.
                    if (this.updateContext.InGenericXAxisMode)
                    {
                        var uniqueKey = GenerateUniqueRequestId(parameterController, dataResult.Request.DataRequestId);
                        if (!this.updateContext.GenericXRequests.TryRemove(uniqueKey, out request) || request == null)
                        {
                            return;
                        }
                    }

                    var eventArgs = new DataResultChangedEventArgs(parameterController, dataResult, request);
                    // Copying the delegate first means a subscriber removed between the null check
                    // and the call cannot cause a null invocation.
                    var temp = this.DataResultChanged;
                    temp?.Invoke(this, eventArgs);
                }
            }
            finally
            {
                dataResult?.Unlock();
            }
        }

        /// <summary>
        /// A disposed controller is unhooked the same way as one removed from the provider.
        /// </summary>
        private void HandleParameterControllerDisposed(object sender, EventArgs e)
        {
            this.UnsubscribeFromParameterControllerEvents((IParameterController)sender);
        }

        /// <summary>
        /// Follows availability: the handler is added when the controller becomes available and
        /// removed when it does not.
        /// </summary>
        private void HandleParameterControllerIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
        {
            var parameterController = (IParameterController)sender;

            if (parameterController.IsAvailable)
            {
                parameterController.DataResultChanged += this.HandleParameterControllerDataResultChanged;
            }
            else
            {
                parameterController.DataResultChanged -= this.HandleParameterControllerDataResultChanged;
            }
        }

        private void HandleParameterControllerRemovedFromParameterSetProvider(object sender, ParameterControllerEventArgs args)
        {
            this.UnsubscribeFromParameterControllerEvents(args.Parameter);
        }

        /// <summary>
        /// RefreshCompleted is hooked at once so no completion is missed, while the context update
        /// waits for the AddParameterSetController signal.
        /// </summary>
        private void HandleParameterSetControllerAddedToParameterSetProvider(object sender, ParameterSetControllerEventArgs args)
        {
            var parameterSetController = args.ParameterSetController;
            parameterSetController.RefreshCompleted += this.HandleParameterSetRefreshCompleted;
            this.signalQueueService.Enqueue(new AddParameterSetController(parameterSetController));
        }

        /// <summary>
        /// Unhooks RefreshCompleted at once; the context entry is removed only when the
        /// RemoveParameterSetController signal is processed.
        /// </summary>
        private void HandleParameterSetControllerRemovedFromParameterSetProvider(object sender, ParameterSetControllerEventArgs args)
        {
            var parameterSetController = args.ParameterSetController;
            parameterSetController.RefreshCompleted -= this.HandleParameterSetRefreshCompleted;
            this.signalQueueService.Enqueue(new RemoveParameterSetController(parameterSetController));
        }

        /// <summary>
        /// Runs on whatever thread completes the refresh, and only queues a completion signal; the
        /// context is not touched here.
        /// </summary>
        private void HandleParameterSetRefreshCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var parameterSetKey = ((IParameterSetController)sender).InstanceIdentifier;
            // Expects UserState to hold the request id as a boxed Guid; a null or non-Guid value
            // throws on unboxing.
            var requestId = (Guid)e.UserState;

            this.signalQueueService.Enqueue(new ParameterSetControllerRefreshCompleted(parameterSetKey, requestId));
        }

        /// <summary>
        /// Called from the background task in ProcessDataRequests with the timebase validator's
        /// request data; a null value returns without queuing anything.
        /// </summary>
        private void MakeDataRequestsForParameterSetControllers(ValidatedRequestData lastKnownRequestData)
        {
            // lastKnownRequestData can be null in some cases, happens occasionally in head lite mode
            if (lastKnownRequestData == null)
            {
                return;
            }

            var requestData = lastKnownRequestData.Clone();
            
            this.signalQueueService.Enqueue(new MakeDataRequestsForParameterSetControllers(requestData, false));
        }

        /// <summary>
        /// Left-to-right counterpart, fed from the background task in ProcessLeftToRightRequests
        /// with the validator's left-to-right data.
        /// </summary>
        private void MakeLeftToRightDataRequestsForParameterSetControllers(ValidatedRequestData lastKnownRequestData)
        {
            // lastKnownRequestData can be null in some cases, happens occasionally in head lite mode
            if (lastKnownRequestData == null)
            {
                return;
            }

            var requestData = lastKnownRequestData.Clone();

            this.signalQueueService.Enqueue(new MakeLeftToRightDataRequestsForParameterSetControllers(requestData));
        }

        /// <summary>
        /// With ProcessNow set, only the right-to-left parameter set pass runs and the flag is
        /// cleared, so it covers exactly one pass; otherwise new background tasks may be started
        /// and then both parameter set passes run.
        /// </summary>
        private void OnPostUpdate(DataRequestsUpdateContext context, TimeSpan elapsedTime)
        {
            if (context.ProcessNow)
            {
                this.ProcessDataRequestsForParameterSets(context);
                context.ProcessNow = false;
            }
            else
            {
                this.UpdateDataRequests(context);
                this.UpdateDataRequestsForParameterSets(context);
            }
        }

        /// <summary>
        /// Only the backfill interval is taken from the new settings; the other intervals in the
        /// event args are not used here.
        /// </summary>
        private void PerformanceSettingsProviderMaximumUpdateIntervalsChanged(object sender, MaximumUpdateIntervalsChangedEventArgs e)
        {
            this.backfillDataRequestsUpdateIntervalMilliseconds = e.MaximumUpdateIntervals.BackfillDataRequestsUpdateInterval;
        }

        /// <summary>
        /// At most one task of this kind is in flight: the task id stays set until the queue
        /// handles its MakeDataRequestsCompleted signal, and only the most recent MakeDataRequests
        /// signal is used.
        /// </summary>
        private void ProcessDataRequests(DataRequestsUpdateContext context)
        {
            if (context.CurrentMakeDataRequestsTaskId != Guid.Empty || context.MostRecentMakeDataRequestsSignal == null)
            {
                return;
            }

            var makeDataRequestsSignal = context.MostRecentMakeDataRequestsSignal;
            var taskId = Guid.NewGuid();

            // The work runs on the task pool, while the context fields are set after Schedule
            // returns; the lambda uses its own captured signal, so clearing
            // MostRecentMakeDataRequestsSignal does not affect it.
            Scheduler.Schedule(this.dispatcherSchedulerProvider.TaskPool, () =>
            {
                var compositeSessionContainerController = makeDataRequestsSignal.CompositeSessionContainerController;
                
                try
                {
                    // When the session or timebase is not ready, the same request is queued again
                    // so that a later update retries it.
                    if (!this.sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                    {
                        this.MakeDataRequests(compositeSessionContainerController);
                        return;
                    }

                    if (!this.timebaseValidator.TimebaseIsValid)
                    {
                        this.MakeDataRequests(compositeSessionContainerController);
                        return;
                    }

                    // Event data is requested and cached before the parameter set requests are
                    // queued, using the generic-mode flag read from the context on this background
                    // thread.
                    this.eventDataService.RequestEventDataForTimebaseAndUpdateCache(
                        compositeSessionContainerController, context.InGenericXAxisMode, this.IsLeftToRight);

                    this.MakeDataRequestsForParameterSetControllers(this.timebaseValidator.RequestData);
                }
                catch (Exception exception)
                {
                    this.logger.Error("Failed to make data requests for waveform", exception);
                }
                finally
                {
                    // Placed in finally so that every scheduled task posts its completion signal,
                    // whether it returned early, finished or threw.
                    this.signalQueueService.Enqueue(new MakeDataRequestsCompleted(taskId));
                }
            });

            context.MostRecentMakeDataRequestsSignal = null;
            context.CurrentMakeDataRequestsTaskId = taskId;
        }

        /// <summary>
        /// A pass either retries the pending set ids left by the previous pass or, when there are
        /// none, takes every set that has any available parameter controller.
        /// </summary>
        private void ProcessDataRequestsForParameterSets(DataRequestsUpdateContext context)
        {
            // timebaseValidator.RequestData can be null - from ProcessDataRequests
            if (context.ValidatedRequestData == null)
            {
                return;
            }

            this.parameterSetIdsToMakeRequestsFor.Clear();

            if (context.PendingParameterSetIdsToMakeDataRequestsFor.Count > 0)
            {
                this.parameterSetIdsToMakeRequestsFor.AddRange(context.PendingParameterSetIdsToMakeDataRequestsFor);
                context.PendingParameterSetIdsToMakeDataRequestsFor.Clear();
            }
            else
            {
                foreach (var parameterSetController in context.ParameterSetControllers.Values)
                {
                    if (parameterSetController.AvailableParameterControllers.Any())
                    {
                        this.parameterSetIdsToMakeRequestsFor.Add(parameterSetController.InstanceIdentifier);
                    }
                }
            }

            // One timestamp is used for the whole pass, so every set compares against the same
            // now.
            var utcNow = context.TimeProvider.UtcNow;

            // Decided once per pass, before the loop. For example, with a 4000 ms interval and the
            // last backfill 4100 ms ago, every set in this pass takes the partial-request branch.
            var makePartialRequest =
                (utcNow - this.lastBackfillRequest).TotalMilliseconds >
                this.backfillDataRequestsUpdateIntervalMilliseconds;

            if (makePartialRequest)
            {
                this.partialRequestExpiryCount++;
            }

            foreach (var parameterSetKey in this.parameterSetIdsToMakeRequestsFor)
            {
                DataRequestsUpdateContext.RequestDetails requestDetails;
                // A set whose previous refresh is still running is deferred rather than issued
                // twice; it goes back on the pending list for the next pass.
                if (context.ParameterSetIdsToDataRequest.TryGetValue(parameterSetKey, out requestDetails) &&
                    requestDetails.IsRequestProcessing)
                {
                    context.PendingParameterSetIdsToMakeDataRequestsFor.Add(parameterSetKey);
                }
                else
                {
                    IParameterSetController parameterSetController;
                    // Sets that are gone, unavailable, have no available parameter or have an
                    // unknown trend type are skipped and not deferred.
                    if (context.ParameterSetControllers.TryGetValue(parameterSetKey, out parameterSetController) &&
                        parameterSetController.IsAvailable &&
                        parameterSetController.FirstAvailableParameterController != null &&
                        parameterSetController.FirstAvailableParameterController.TrendType != TrendType.Unknown)
                    {
                        // A new set gets request details without any throttling; the skip checks
                        // below only apply to sets requested before and outside a backfill pass.
                        if (requestDetails == null)
                        {
                            requestDetails = new DataRequestsUpdateContext.RequestDetails();
                            context.ParameterSetIdsToDataRequest.Add(parameterSetKey, requestDetails);
                        }
                        else if (!makePartialRequest)
                        {
                            // Skips a set whose last request used data equal to the current
                            // request, unless this is a ProcessNow pass.
                            if (context.ProcessNow == false &&
                                requestDetails.Data == context.ValidatedRequestData)
                            {
                                continue; // we have previous data
                            }

                            var currentDuration = (utcNow - requestDetails.RequestCompletedAtUtc).TotalMilliseconds;
                            var previousDuration = (requestDetails.RequestCompletedAtUtc - requestDetails.RequestStartedAtUtc).TotalMilliseconds;

                            // Throttles by the last request's own duration. For example, a request
                            // that took 200 ms and completed 80 ms ago gives 80 < 100, so the set
                            // is deferred to the pending list.
                            if (currentDuration < previousDuration / 2)
                            {
                                //we're running the requests faster than needed. Skip this one and do it later.
                                context.PendingParameterSetIdsToMakeDataRequestsFor.Add(parameterSetKey);
                                continue;
                            }
                        }

                        // A new id per refresh; it is passed to RefreshAsync or
                        // RefreshPartialAsync and used in the generic x-axis keys, so older
                        // results no longer match.
                        requestDetails.Id = Guid.NewGuid();
                        requestDetails.IsRequestProcessing = true;
                        requestDetails.Data.Update(context.ValidatedRequestData);
                        requestDetails.RequestStartedAtUtc = utcNow;

                        var flags = default(DataRequestFlags);

                        if (this.IsLeftToRight)
                        {
                            flags |= DataRequestFlags.DRFLAG_LEFT_TO_RIGHT;
                        }

                        if (parameterSetController.FirstAvailableParameterController.InterpolateBetweenSamples)
                        {
                            flags |= DataRequestFlags.NX_REQUEST_SMOOTH;
                        }

                        // The current interval and end are read before the assignments below
                        // overwrite them, because CanDoPartialRequest and currentSampleCount both
                        // need the previous values.
                        var currentInterval = parameterSetController.AxisInterval;
                        var currentEnd = parameterSetController.End;

                        parameterSetController.SampleCount = context.ValidatedRequestData.SampleCount;
                        parameterSetController.Start = context.ValidatedRequestData.StartTime;
                        parameterSetController.End = context.ValidatedRequestData.EndTime;
                        parameterSetController.AxisMappingInstance = context.XAxisMappingInstance;
                        parameterSetController.AxisInterval = context.ValidatedRequestData.SampleInterval;

                        // Outside time mode, one GenericXAxisDataRequest per available parameter
                        // is stored under its unique key, for
                        // HandleParameterControllerDataResultChanged to match and remove.
                        if (!context.ValidatedRequestData.InTimeMode)
                        {
                            foreach (var param in parameterSetController.AvailableParameterControllers)
                            {
                                var request = new GenericXAxisDataRequest(
                                    requestDetails.Id,
                                    context.ValidatedRequestData.XAxisStartNanoValue,
                                    context.ValidatedRequestData.SampleInterval,
                                    context.ValidatedRequestData.StartTime,
                                    context.ValidatedRequestData.EndTime,
                                    context.ValidatedRequestData.SampleCount);

                                var uniqueKey = GenerateUniqueRequestId(param, requestDetails.Id);
                                context.GenericXRequests.TryAdd(uniqueKey, request);
                            }
                        }

                        // The backfill interval converted by ToNanoseconds, the same unit the
                        // sample interval and timestamps are divided against below.
                        var backfillUpdateInterval = TimeSpan.FromMilliseconds(this.backfillDataRequestsUpdateIntervalMilliseconds).ToNanoseconds();

                        int partialRequestSampleCount;
                        if (makePartialRequest)
                        {
                            // There is no way to know the size of the chunk that is missing. Each chunk could be a different size.
                            // By taking the size of the whole display and clamping it by the backfill interval (which is quite long), 
                            // we catch the case where the inital data hasn't arrived. Subsequent partial requests will cover 4s*2, 
                            // 4s*4, 4s*8, etc. We will also use the binary representation to implement an exponential backoff so the
                            // number of requests that can be missed is minimized.

                            var squareRoot = GetHighestBitWhichHasChanged(this.partialRequestExpiryCount);
                            // Successive expiry counts 1 to 8 give multipliers 2, 1, 3, 1, 2, 1,
                            // 4, 1, so with a 4 s backfill the window covers 16 s, 8 s, 24 s, 8 s
                            // and so on, with larger windows at rarer counts.
                            partialRequestSampleCount = (int)(backfillUpdateInterval * squareRoot * 2 /
                                                              context.ValidatedRequestData.SampleInterval);
                            this.lastBackfillRequest = utcNow;
                        }
                        else
                        {
                            // Outside a backfill pass, the window is one backfill interval; for
                            // example, 4 s at 1 ms per sample gives 4000 samples.
                            partialRequestSampleCount = (int)(backfillUpdateInterval /
                                                              context.ValidatedRequestData.SampleInterval);
                        }

                        // Despite its name, this is the window length in timestamp units;
                        // subtracting it from EndTime gives the window's start.
                        var partialStartTime = (long)(partialRequestSampleCount * context.ValidatedRequestData.SampleInterval);
                        var normalStartTime = context.ValidatedRequestData.EndTime - partialStartTime;
                        // The earliest, across all parameters, of the cached sample timestamps
                        // looked up for the window start; null if no parameter has one.
                        var earliestTimestampOfLatestValidData = this.TimestampOfLastValidData(parameterSetController,
                            normalStartTime);

                        if (earliestTimestampOfLatestValidData.HasValue)
                        {
                            // The window only grows, never shrinks. For example, with a start of
                            // 10,000, cached data at 9,250 and an interval of 100, ceil(7.5) adds
                            // 8 samples and the start moves to 9,250.
                            if (earliestTimestampOfLatestValidData.Value < normalStartTime)
                            {
                                var offsetFromPartialStart = normalStartTime - earliestTimestampOfLatestValidData.Value; //read right to left
                                partialRequestSampleCount += (int)Math.Ceiling(offsetFromPartialStart / context.ValidatedRequestData.SampleInterval);
                                normalStartTime = earliestTimestampOfLatestValidData.Value;
                            }
                        }

                        try
                        {
                            // normalStartTime is passed as the partial start, so it must be later
                            // than the requested start time for the partial path to be taken.
                            if (this.CanDoPartialRequest(
                                earliestTimestampOfLatestValidData, context,
                                normalStartTime, currentInterval))
                            {
                                // Samples between the previous end and the new end; for example,
                                // (10,000 − 9,400) / 100 gives 6.
                                var currentSampleCount = (int)Math.Floor((context.ValidatedRequestData.EndTime - currentEnd) / context.ValidatedRequestData.SampleInterval);

                                parameterSetController.RefreshPartialAsync(normalStartTime,
                                    context.ValidatedRequestData.EndTime,
                                    partialRequestSampleCount,
                                    currentSampleCount,
                                    context.ValidatedRequestData.CompositeSessionContainerKey,
                                    false,
                                    flags,
                                    requestDetails.Id);
                            }
                            else
                            {
                                // A full refresh also counts as a backfill, so the next partial
                                // pass waits a whole interval.
                                this.lastBackfillRequest = utcNow;
                                parameterSetController.RefreshAsync(
                                    context.ValidatedRequestData.CompositeSessionContainerKey, false, flags, requestDetails.Id);
                            }
                        }
                        catch (Exception exception)
                        {
                            this.logger.Error("Exception in ParameterSetController.Refresh", exception);
                        }
                    }
                }
            }

            // Cleared once per pass, whether or not any set was refreshed.
            context.FullRequestRequired = false;

            // The request data is kept while sets are still pending, so the next pass can retry
            // them with the same data.
            if (context.PendingParameterSetIdsToMakeDataRequestsFor.Count == 0)
            {
                context.ValidatedRequestData = null;
            }
        }

        /// <summary>
        /// Mirrors ProcessDataRequestsForParameterSets but always makes a full RefreshAsync with
        /// the left-to-right flag, with no throttling, no partial window, and no record of the
        /// request data or start time.
        /// </summary>
        private void ProcessLeftToRightDataRequestsForParameterSets(DataRequestsUpdateContext context)
        {
            // timebaseValidator.RequestData can be null - from ProcessDataRequests
            if (context.ValidatedLeftToRightRequestData == null)
            {
                return;
            }

            this.parameterSetIdsToMakeRequestsFor.Clear();

            // Shares the pending id list with the right-to-left pass that runs right after it in
            // UpdateDataRequestsForParameterSets.
            if (context.PendingParameterSetIdsToMakeDataRequestsFor.Count > 0)
            {
                this.parameterSetIdsToMakeRequestsFor.AddRange(context.PendingParameterSetIdsToMakeDataRequestsFor);
                context.PendingParameterSetIdsToMakeDataRequestsFor.Clear();
            }
            else
            {
                foreach (var parameterSetController in context.ParameterSetControllers.Values)
                {
                    if (parameterSetController.AvailableParameterControllers.Any())
                    {
                        this.parameterSetIdsToMakeRequestsFor.Add(parameterSetController.InstanceIdentifier);
                    }
                }
            }

            foreach (var parameterSetKey in this.parameterSetIdsToMakeRequestsFor)
            {
                DataRequestsUpdateContext.RequestDetails requestDetails;
                if (context.ParameterSetIdsToDataRequest.TryGetValue(parameterSetKey, out requestDetails) &&
                    requestDetails.IsRequestProcessing)
                {
                    context.PendingParameterSetIdsToMakeDataRequestsFor.Add(parameterSetKey);
                }
                else
                {
                    IParameterSetController parameterSetController;
                    if (context.ParameterSetControllers.TryGetValue(parameterSetKey, out parameterSetController) &&
                        parameterSetController.IsAvailable &&
                        parameterSetController.FirstAvailableParameterController != null &&
                        parameterSetController.FirstAvailableParameterController.TrendType != TrendType.Unknown)
                    {
                        if (requestDetails == null)
                        {
                            requestDetails = new DataRequestsUpdateContext.RequestDetails();
                            context.ParameterSetIdsToDataRequest.Add(parameterSetKey, requestDetails);
                        }

                        requestDetails.Id = Guid.NewGuid();
                        requestDetails.IsRequestProcessing = true;

                        var flags = DataRequestFlags.DRFLAG_LEFT_TO_RIGHT;

                        if (parameterSetController.FirstAvailableParameterController.InterpolateBetweenSamples)
                        {
                            flags |= DataRequestFlags.NX_REQUEST_SMOOTH;
                        }
                        
                        parameterSetController.SampleCount = context.ValidatedLeftToRightRequestData.SampleCount;
                        parameterSetController.Start = context.ValidatedLeftToRightRequestData.StartTime;
                        parameterSetController.End = context.ValidatedLeftToRightRequestData.EndTime;
                        parameterSetController.AxisMappingInstance = context.XAxisMappingInstance;
                        parameterSetController.AxisInterval = context.ValidatedLeftToRightRequestData.SampleInterval;

                        if (!context.ValidatedLeftToRightRequestData.InTimeMode)
                        {
                            foreach (var param in parameterSetController.AvailableParameterControllers)
                            {
                                var request = new GenericXAxisDataRequest(
                                    requestDetails.Id,
                                    context.ValidatedLeftToRightRequestData.XAxisStartNanoValue,
                                    context.ValidatedLeftToRightRequestData.SampleInterval,
                                    context.ValidatedLeftToRightRequestData.StartTime,
                                    context.ValidatedLeftToRightRequestData.EndTime,
                                    context.ValidatedLeftToRightRequestData.SampleCount);
                                
                                var uniqueKey = GenerateUniqueRequestId(param, requestDetails.Id);
                                context.GenericXRequests.TryAdd(uniqueKey, request);
                            }
                        }

                        parameterSetController.RefreshAsync(
                            context.ValidatedLeftToRightRequestData.CompositeSessionContainerKey, false, flags, requestDetails.Id);
                    }
                }
            }

            // As in the right-to-left pass, the data is kept while any set id is still pending.
            if (context.PendingParameterSetIdsToMakeDataRequestsFor.Count == 0)
            {
                context.ValidatedLeftToRightRequestData = null;
            }
        }

        /// <summary>
        /// Same single-task guard as ProcessDataRequests, using the left-to-right task id and
        /// signal; the timebase check and event data request are not part of this path.
        /// </summary>
        private void ProcessLeftToRightRequests(DataRequestsUpdateContext context)
        {
            if (context.CurrentLeftToRightMakeDataRequestsTaskId != Guid.Empty || context.MostRecentLeftToRightMakeDataRequestsSignal == null)
            {
                return;
            }

            var makeDataRequestsSignal = context.MostRecentLeftToRightMakeDataRequestsSignal;
            var taskId = Guid.NewGuid();

            Scheduler.Schedule(this.dispatcherSchedulerProvider.TaskPool, () =>
            {
                var compositeSessionContainerController = makeDataRequestsSignal.CompositeSessionContainerController;

                try
                {
                    if (!this.sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                    {
                        this.MakeLeftToRightDataRequests(compositeSessionContainerController);
                        return;
                    }

                    this.MakeLeftToRightDataRequestsForParameterSetControllers(this.timebaseValidator.LeftToRightRequestData);
                }
                catch (Exception exception)
                {
                    this.logger.Error("Failed to make data requests for waveform", exception);
                }
                finally
                {
                    // Always posts a completion signal, so the left-to-right task id can be
                    // released for the next signal.
                    this.signalQueueService.Enqueue(new LeftToRightMakeDataRequestsCompleted(taskId));
                }
            });

            context.MostRecentLeftToRightMakeDataRequestsSignal = null;
            context.CurrentLeftToRightMakeDataRequestsTaskId = taskId;
        }

        /// <summary>
        /// Returns the smallest timestamp that any parameter's cache lookup gives for the
        /// timestamp, looking at every parameter controller and not only the available ones;
        /// returns null when none gives a value.
        /// </summary>
        private long? TimestampOfLastValidData(IParameterSetController parameterSetController, long timestamp)
        {
            long? result = null;

            foreach (var parameterController in parameterSetController.ParameterControllers)
            {
                var currentTimestampOfLastValidParameterData = this.displayCache.TimestampOfPreviousSample(
                    parameterController.InstanceIdentifier, timestamp);

                if (currentTimestampOfLastValidParameterData.HasValue)
                {
                    // A value at or above the current minimum is ignored, so ties keep the first
                    // one found.
                    if (result.HasValue &&
                        currentTimestampOfLastValidParameterData.Value >= result.Value)
                    {
                        continue;
                    }

                    result = currentTimestampOfLastValidParameterData;
                }
            }

            return result;
        }
        
        /// <summary>
        /// DataResultChanged is removed only when the controller is available, matching the rule
        /// under which it was added.
        /// </summary>
        private void UnsubscribeFromParameterControllerEvents(IParameterController parameterController)
        {
            if (parameterController.IsAvailable)
            {
                parameterController.DataResultChanged -= this.HandleParameterControllerDataResultChanged;
            }

            parameterController.IsAvailableChanged -= this.HandleParameterControllerIsAvailableChanged;
            parameterController.Disposed -= this.HandleParameterControllerDisposed;
        }
        
        /// <summary>
        /// Keeps starting background tasks as long as the throttler allows; once a task of each
        /// kind is in flight, or there are no signals, further iterations return at once.
        /// </summary>
        private void UpdateDataRequests(DataRequestsUpdateContext context)
        {
            while (context.DataRequestsThrottler.CanUpdate)
            {
                this.ProcessLeftToRightRequests(context);
                this.ProcessDataRequests(context);
            }
        }

        /// <summary>
        /// The left-to-right pass runs first, and both passes read and update the same pending id
        /// list.
        /// </summary>
        private void UpdateDataRequestsForParameterSets(DataRequestsUpdateContext context)
        {
            this.ProcessLeftToRightDataRequestsForParameterSets(context);
            this.ProcessDataRequestsForParameterSets(context);
        }

        #endregion
    }
}
