/*
 * Keeps the display cache supplied with EoS statistics for parameter controllers whose trend type
 * is EndOfStraight, in the primary composite session and in enabled compared sessions. Events from
 * the session service, circuit providers, parameter set provider and signal bus become work items
 * on the inherited WorkQueue, and the processors registered in OnRegisterProcessors run them. A
 * refresh clears both caches, re-reads the reference parameter identifier, x-axis mapping and
 * circuit data, then queues a throttled statistics request. ProcessEosRequests groups controllers
 * by laps missing from the local EosDisplayCache and hands them to the statistics controller,
 * whose per-controller completions fill that cache and the eosResults map. When the batch
 * completes, HandleEosStatisticsCompleted copies results for the displayed range into the display
 * cache, closes the long-running work item and raises EosStatisticsCompleted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Work;
using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Platform.Data;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
	/// <summary>
	/// The WorkQueue, ShouldUpdate, InitialiseUpdateable and CancelWorkQueues members used here
	/// come from the base class, which also calls the OnRegisterProcessors and
	/// OnDisposeManagedResources overrides below.
	/// </summary>
	internal sealed class EosDataRequestsManager : WorkQueueUpdateableBase, IEosDataRequestsManager
	{
        /// <summary>
        /// Value key written on the reference parameter's first available controller, with true, to
        /// mark it as the EoS reference in GetEosReferenceParameterSetController.
        /// </summary>
        private const string EndOfStraightReferenceParameter = "EndOfStraightReferenceParameter";

        /// <summary>
        /// Work item ids are created once when the type is loaded, so every instance shares them;
        /// each id enqueued in this class is paired with the processor registered for it in
        /// OnRegisterProcessors.
        /// </summary>
        private static readonly Guid RequestClearDisplayCacheForSessionWorkId = Guid.NewGuid();
        private static readonly Guid RequestBackfillDataUpdateWorkId = Guid.NewGuid();
        private static readonly Guid RequestEosDataRefreshWorkId = Guid.NewGuid();
        private static readonly Guid RequestEosStatisticsWorkId = Guid.NewGuid();
        private static readonly Guid RequestImmediateClearEosCacheWorkId = Guid.NewGuid();
        private static readonly Guid RequestProcessCircuitChangedWorkId = Guid.NewGuid();
        private static readonly Guid RequestRemoveSessionFromEosCacheWorkId = Guid.NewGuid();
        private static readonly Guid UpdateInGenericXAxisModeWorkId = Guid.NewGuid();

        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Throttles the repeating backfill work item; its interval comes from the performance
        /// settings and is changed at runtime by
        /// HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged.
        /// </summary>
        private readonly IWorkThrottler backfillWorkThrottler;
        private readonly ICircuitInformationProvider circuitInformationProvider;
        private readonly ICircuitService circuitService;
        private readonly IDisplayCache displayCache;
        /// <summary>
        /// Local store of computed EoS statistics keyed by composite session key, controller
        /// instance identifier and lap; GetParameterControllersByLapRequests consults it to skip
        /// laps that are already computed, and the display cache is filled from it.
        /// </summary>
        private readonly EosDisplayCache eosCache = new EosDisplayCache();
        /// <summary>
        /// Controllers whose statistics are ready to be pushed to the display cache, keyed by
        /// InstanceIdentifier so TryAdd collapses repeats of the same controller; filled by
        /// completion callbacks and cache hits, emptied at the end of each batch in
        /// HandleEosStatisticsCompleted.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IParameterController> eosResults = new ConcurrentDictionary<Guid, IParameterController>();
        private readonly ILogger logger;
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IStatisticsController statisticsController;
        private readonly ITimebaseValidator timebaseValidator;
        /// <summary>
        /// Throttles the statistics work item to at most one run per 500 ms window.
        /// </summary>
        private readonly IWorkThrottler workThrottler;
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Private clone of the resolved circuit, or null until SetupCircuitData succeeds; its main
        /// straight bounds limit statistics to the straight and decide whether a live lap is far
        /// enough along.
        /// </summary>
        private CircuitData circuitData;
        /// <summary>
        /// Number of controllers this instance has subscribed as EndOfStraight; MakeEosDataRequests
        /// does nothing at zero and ProcessBackfillDataUpdate only prunes live sessions when it is
        /// above zero.
        /// </summary>
        private int eosParameterCount;
        /// <summary>
        /// Identifier of the reference parameter, read from
        /// circuitInformationProvider.EosReferenceParameter by SetupEosReferenceParameter; null or
        /// empty makes FilterProcessEosRequests cancel the statistics work.
        /// </summary>
        private string eosParameterIdentifier;
        /// <summary>
        /// Cached reference parameter set controller; reused while
        /// requiresEosReferenceParameterResolution is false.
        /// </summary>
        private IParameterSetController eosReferenceParameterSetController;
        /// <summary>
        /// After construction this changes only through the UpdateInGenericXAxisModeWorkId
        /// processor; when true, ranges are converted between time and the generic axis through
        /// workbookXMappingInstance.
        /// </summary>
        private bool inGenericXAxisMode;
        /// <summary>
        /// Set whenever the reference identifier is re-read, forcing
        /// GetEosReferenceParameterSetController to look the controller up again instead of
        /// returning the cached one.
        /// </summary>
        private bool requiresEosReferenceParameterResolution;
        /// <summary>
        /// Starts false, so the constructor initialises the updateable with updates off until a
        /// caller sets ShouldRetrieveData.
        /// </summary>
        private bool shouldRetrieveData;
        /// <summary>
        /// Mapping instance for the workbook's named x-axis mapping, set by
        /// SetupXAxisMappingInstance; it converts ranges in generic x-axis mode and supplies lap
        /// lengths for live laps.
        /// </summary>
        private IXAxisMappingInstance workbookXMappingInstance;

        /// <summary>
        /// Raised once per statistics batch with the controllers whose display cache entries were
        /// updated; the list is empty when nothing was written.
        /// </summary>
        public event EventHandler<EosStatisticsCompletedEventArgs> EosStatisticsCompleted;

		/// <summary>
		/// Stores the dependencies, creates the two throttlers, queues a first backfill tick and an
		/// EoS refresh, then subscribes to provider, session, container and signal events.
		/// </summary>
		public EosDataRequestsManager(ICircuitInformationProvider circuitInformationProvider,
			ICircuitService circuitService,
			IComponentResolver componentResolver,
			ICompositeSessionContainerController compositeSessionContainerController,
			IDisplayCache displayCache,
			IParameterSetProvider parameterSetProvider,
            IPerformanceSettingsProvider performanceSettingsProvider,
			ISessionService sessionService,
			IStatisticsController statisticsController,
			ITimebaseValidator timebaseValidator,
			IXAxisMappingsController xAxisMappingsController,
			ILogger logger,
			ISignalBus signalBus,
			bool inGenericXAxisMode)
            : base(componentResolver)
		{
			this.circuitInformationProvider = circuitInformationProvider;
			this.circuitService = circuitService;
			this.displayCache = displayCache;
			this.statisticsController = statisticsController;
            this.timebaseValidator = timebaseValidator;
			this.xAxisMappingsController = xAxisMappingsController;
			this.logger = logger;
			this.signalBus = signalBus;

			CompositeSessionContainerController = compositeSessionContainerController;
			ParameterSetProvider = parameterSetProvider;
            this.performanceSettingsProvider = performanceSettingsProvider;
            this.sessionService = sessionService;
            this.inGenericXAxisMode = inGenericXAxisMode;

            // The 500 ms throttler gates statistics requests; the backfill throttler uses the
            // interval reported by the performance settings at construction time.
            var workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
            this.workThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromMilliseconds(500));
            this.backfillWorkThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromMilliseconds(this.performanceSettingsProvider.GetBackfillDataRequestsUpdateInterval()));

            // shouldRetrieveData is still false here, so the updateable starts with updates
            // disabled.
            InitialiseUpdateable(this.shouldRetrieveData);

            // Forces the first GetEosReferenceParameterSetController call to resolve the reference
            // controller.
            this.requiresEosReferenceParameterResolution = true;
            // Starts the backfill loop; ProcessBackfillDataUpdate re-enqueues itself only while
            // ShouldRetrieveData is true.
            this.WorkQueue.Enqueue(RequestBackfillDataUpdateWorkId);

            // SetupEosData returns at once if there is no primary composite session yet; later
            // session and container events request the refresh again.
            RequestEosDataRefresh();
            SubscribeToEvents();
            SubscribeToCompositeSessionContainerControllerEvents();
            SubscribeToSignals();
        }

        /// <summary>
        /// Replaced only through OnCompositeSessionContainerChanged, which also moves the
        /// PrimaryCompositeSessionChanged subscription to the new container.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainerController { get; private set; }

        private IParameterSetProvider ParameterSetProvider { get; }

        /// <summary>
        /// Turns both the base class updates and EoS retrieval on or off together.
        /// </summary>
        public bool ShouldRetrieveData
        {
            get
            {
                return this.shouldRetrieveData;
            }

            set
            {
                // ShouldUpdate is set before the field so the base class sees the new state before
                // any backfill item is queued.
                this.ShouldUpdate = value;
                this.shouldRetrieveData = value;

                // Run initial request
                if (value)
                {
                    // Restarts the backfill loop that stops re-enqueuing itself once this flag is
                    // false; setting false queues nothing.
                    this.WorkQueue.Enqueue(RequestBackfillDataUpdateWorkId);
                }
            }
        }

        /// <summary>
        /// Queues a throttled statistics run only when retrieval is on, at least one EndOfStraight
        /// controller is subscribed and the current container reports a primary composite session.
        /// </summary>
        public void MakeEosDataRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (!ShouldRetrieveData || this.eosParameterCount == 0 || !IsPrimaryCompositeSessionAvailable())
            {
                return;
            }

            // The given container travels with the work item, so the processor and filter check
            // the container captured at enqueue time.
            WorkQueue.Enqueue(RequestEosStatisticsWorkId, compositeSessionContainerController);
        }

        /// <summary>
        /// Detaches from the old container before replacing it so its
        /// PrimaryCompositeSessionChanged no longer reaches this instance; a null container leaves
        /// no subscription and requests no refresh.
        /// </summary>
        public void OnCompositeSessionContainerChanged(ICompositeSessionContainerController compositeSessionContainerController)
        {
            UnsubscribeFromCompositeSessionContainerControllerEvents();
            this.CompositeSessionContainerController = compositeSessionContainerController;
            if (compositeSessionContainerController != null)
            {
                SubscribeToCompositeSessionContainerControllerEvents();
                RequestEosDataRefresh();
            }
        }

        /// <summary>
        /// Runs on the task pool: ProcessRefreshCalculatedParameters drops this controller's cached
        /// statistics and then queues a full EoS refresh.
        /// </summary>
        public void OnParameterControllerUnderlyingDataSourceChanged(IParameterController parameterController)
        {
            // A data source for one of the parameters has changed. We need to immediately reset the cache for those calculated parameters.
            WorkQueue.Enqueue(RequestImmediateClearEosCacheWorkId, parameterController);
        }

        /// <summary>
        /// The mode is applied by a queued processor, so the change takes effect in queue order
        /// with the other work items.
        /// </summary>
        public void UpdateInGenericXAxisMode(bool inGenericXAxisMode)
        {
            WorkQueue.Enqueue(UpdateInGenericXAxisModeWorkId, inGenericXAxisMode);
        }

        /// <summary>
        /// Work queues are cancelled first so no processor runs while subscriptions and the
        /// statistics controller are torn down; setting ShouldRetrieveData false also clears
        /// ShouldUpdate. The statistics controller passed to the constructor is disposed here.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            CancelWorkQueues(true);
            ShouldRetrieveData = false;
            UnsubscribeFromEvents();
            this.disposables.Dispose();
            this.statisticsController.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Maps each work item id to the method that handles it and the way it runs (plain, task
        /// pool, long-running, throttled).
        /// </summary>
        protected override void OnRegisterProcessors()
        {
            // Long-running: completion is signalled separately through LongRunningWorkCompleted in
            // HandleEosStatisticsCompleted. Each return path of ProcessEosRequests calls that
            // handler directly, except the one that hands work to RefreshEosStatistics, which
            // relies on the EosStatisticsRequestCompleted subscription.
            this.WorkQueue.AddLongRunningProcessor<ICompositeSessionContainerController>(RequestEosStatisticsWorkId,
            (c, compositeSessionContainerController) =>
            {
                ProcessEosRequests(compositeSessionContainerController);
            },
                this.workThrottler,
                (context, compositeSessionContainerController) => FilterProcessEosRequests(compositeSessionContainerController));

            // Applies the generic x-axis mode requested through UpdateInGenericXAxisMode.
            this.WorkQueue.AddProcessor<bool>(UpdateInGenericXAxisModeWorkId,
            (c, isGenericXAxis) =>
            {
                this.inGenericXAxisMode = isGenericXAxis;
            });

            // Full refresh runs on the task pool; see SetupEosData for the order of steps.
            this.WorkQueue.AddTaskPoolProcessor(RequestEosDataRefreshWorkId,
				(c) =>
				{
					SetupEosData();
				});

            // Receives the file name of the changed circuit queued by HandleCircuitChanged.
            this.WorkQueue.AddProcessor<string>(RequestProcessCircuitChangedWorkId,
                (c, fileName) =>
                {
                    ProcessCircuitChanged(fileName);
                });

            // Removes statistics of an unloaded session from the local EoS cache.
            this.WorkQueue.AddProcessor<CompositeSessionKey>(RequestRemoveSessionFromEosCacheWorkId, (c, sessionKey) => ProcessRemoveSessionFromCache(sessionKey));

            // Triggered by the ToggleGlobalSessionEnabled signal; clears display cache entries of
            // disabled sessions.
            this.WorkQueue.AddTaskPoolProcessor(RequestClearDisplayCacheForSessionWorkId,
                (c) =>
                {
                    RemoveEosParametersFromDisplayCacheForDisabledSessions();
                });

            // Throttled by the backfill throttler; because the handler queues the same id again,
            // this repeats at that interval while retrieval is on.
            this.WorkQueue.AddProcessor(RequestBackfillDataUpdateWorkId,
                (c) => { ProcessBackfillDataUpdate(); },
                throttler: this.backfillWorkThrottler);

            // Clears one controller's cached statistics on the task pool after its data source
            // changes.
            this.WorkQueue.AddProcessor<IParameterController>(RequestImmediateClearEosCacheWorkId, (c, pc) => ProcessRefreshCalculatedParameters(pc), null, null, ProcessingMode.TaskPool);
        }

        /// <summary>
        /// Cancels the statistics run when the container or its primary session is null, no
        /// parameter sets exist, or the reference identifier is unset; this keeps
        /// GetEosReferenceParameterSetController from reading Parameters on a null primary session.
        /// </summary>
        private ProcessorFilterResult FilterProcessEosRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Don't attempt to make eos data requests if the primary composite session is null
            if (compositeSessionContainerController?.PrimaryCompositeSession == null || !ParameterSetProvider.ParameterSetControllers.Any() || string.IsNullOrEmpty(this.eosParameterIdentifier))
            {
                return ProcessorFilterResult.Cancel;
            }

            return ProcessorFilterResult.Continue;
        }

        /// <summary>
        /// Returns the background parameter set controller used as the EoS reference, or null when
        /// no identifier is set, the primary session lacks that parameter, or the current container
        /// has no matching parameter set. A controller found or created here is marked with
        /// EndOfStraightReferenceParameter and cached.
        /// </summary>
        private IParameterSetController GetEosReferenceParameterSetController(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Fast path once resolution has succeeded and nothing has asked for it again.
            if (!this.requiresEosReferenceParameterResolution &&
                this.eosReferenceParameterSetController != null)
            {
                return this.eosReferenceParameterSetController;
            }

            if (string.IsNullOrEmpty(this.eosParameterIdentifier))
            {
                return null;
            }

            // Scenario - Old state therefore requires a resolution
            if (this.eosReferenceParameterSetController != null && this.eosReferenceParameterSetController.Identifier == this.eosParameterIdentifier)
            {
                // The cached controller already matches the current identifier, so the flag is
                // cleared and the reference value is not written again.
                this.requiresEosReferenceParameterResolution = false;
                return this.eosReferenceParameterSetController;
            }

            // Scenario - No session in currently selected session which contains eos parameter, don't proceed with eos.
            if (compositeSessionContainerController.PrimaryCompositeSession.Parameters.FirstOrDefault(p => p.Identifier == this.eosParameterIdentifier) == null)
            {
                this.logger.Information("End of straight parameter not defined or not found in primary session " + this.eosParameterIdentifier + ".");
                return null;
            }

            // Scenario - Valid state, check whether it already exists in the container.
            this.eosReferenceParameterSetController = this.ParameterSetProvider.ParameterSetControllers.FirstOrDefault(p => p.Identifier == this.eosParameterIdentifier && p.IsBackgroundParameter);

            // Reads the current container property rather than the argument, since the queued
            // argument can be a container that has since been replaced.
            var sessionContainerController = this.CompositeSessionContainerController;

            // Scenario - It doesn't, create the parameter and add it to the container.
            if (this.eosReferenceParameterSetController == null)
            {
                var parameterSet = sessionContainerController?.Parameters.FirstOrDefault(p => p.Identifier == this.eosParameterIdentifier);
                if (parameterSet == null)
                {
                    return null;
                }

                // Added as a background parameter, so the IsBackgroundParameter lookup above finds
                // it on later resolutions.
                this.eosReferenceParameterSetController = ParameterSetProvider.AddParameterSet(parameterSet, isBackgroundParameter: true);
            }

            // Update eos ref parameter and exit
            this.eosReferenceParameterSetController.FirstAvailableParameterController.SetValue(EndOfStraightReferenceParameter, true);
            // Cleared only on this success path; every null return leaves the flag set so the next
            // run tries again.
            this.requiresEosReferenceParameterResolution = false;

            return this.eosReferenceParameterSetController;
        }

        /// <summary>
        /// In time mode the range is returned unchanged; in generic mode start and end timestamps
        /// are mapped to absolute axis values in this session through workbookXMappingInstance and
        /// converted to nano values, keeping SampleCount. Needs workbookXMappingInstance set when
        /// generic mode is on.
        /// </summary>
        private IDataRange GetGenericXAxisBasedDataRangeFromTimeBasedRange(IDataRange timeBasedDataRange, ICompositeSessionController compositeSessionController)
        {
            if (!this.inGenericXAxisMode)
            {
                return timeBasedDataRange;
            }

            var start = this.workbookXMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, timeBasedDataRange.Start);
            var end = this.workbookXMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, timeBasedDataRange.End);

            return new DataRange(start.ToGenericXAxisNanoValue(), end.ToGenericXAxisNanoValue(), timeBasedDataRange.SampleCount);
        }

        /// <summary>
        /// For each EndOfStraight controller and each given lap, either records a cached statistic
        /// in eosResults or adds the controller under that lap in the request dictionary. Example:
        /// controllers A and B both missing lap 3 produce one entry lap 3 → [A, B]. Controllers of
        /// other trend types are skipped.
        /// </summary>
        private void GetParameterControllersByLapRequests(
            ICompositeSessionController compositeSessionController,
            IDictionary<ILap, IEnumerable<IParameterController>> parameterControllersByLapRequests,
            IList<ILap> laps,
            IEnumerable<IParameterController> parameterControllers)
        {
            // An empty lap list returns before the session's last lap is read.
            if (!laps.Any())
            {
                return;
            }

            // Only an active (live) session's final lap can be incomplete, so the skip below
            // applies just to that lap.
            var lastLapInSession = compositeSessionController.Laps.Last();
            bool shouldIgnoreIncompleteLastLap = (compositeSessionController.State == SessionState.Active);
            foreach (var parameterController in parameterControllers)
            {
                if (parameterController.TrendType == TrendType.EndOfStraight)
                {
                    foreach (var lap in laps)
                    {
                        // don't attempt to get eos data for a live session's last lap unless the lap has progressed beyond the end of the main straight
                        if (shouldIgnoreIncompleteLastLap && lap.Equals(lastLapInSession) && ShouldIgnoreLiveLap(lap, compositeSessionController))
                        {
                            continue;
                        }

                        // Already computed: queue the controller for the display update without
                        // requesting the lap again.
                        if (eosCache.TryGetEosStatistic(parameterController.CompositeSessionKey, parameterController.InstanceIdentifier, lap, out var eosStatistic))
                        {
                            this.eosResults.TryAdd(parameterController.InstanceIdentifier, parameterController);
                            continue;
                        }

                        // Values created here are List instances, so the cast on the following add
                        // succeeds; laps equal under the dictionary's comparer share one list.
                        if (!parameterControllersByLapRequests.TryGetValue(lap, out var controllers))
                        {
                            controllers = new List<IParameterController>();
                            parameterControllersByLapRequests.Add(lap, controllers);
                        }

                        (controllers as List<IParameterController>)?.Add(parameterController);
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of GetGenericXAxisBasedDataRangeFromTimeBasedRange: in generic mode the nano
        /// start and end are converted back to generic values and then to session timestamps; time
        /// mode passes the range through.
        /// </summary>
        private IDataRange GetTimeBasedDataRangeFromGenericXAxisBasedRange(IDataRange genericXAxisBasedDataRange, ICompositeSessionController compositeSessionController)
        {
            if (!this.inGenericXAxisMode)
            {
                return genericXAxisBasedDataRange;
            }

            return new DataRange(this.workbookXMappingInstance.CalculateTimeFromAbsoluteValue(compositeSessionController, genericXAxisBasedDataRange.Start.ToGenericXAxisValue()),
                this.workbookXMappingInstance.CalculateTimeFromAbsoluteValue(compositeSessionController, genericXAxisBasedDataRange.End.ToGenericXAxisValue()),
                genericXAxisBasedDataRange.SampleCount);
        }

        /// <summary>
        /// Only the file name is queued; ProcessCircuitChanged decides whether it concerns the
        /// current circuit.
        /// </summary>
        private void HandleCircuitChanged(object sender, CircuitData circuitChanged)
        {
            WorkQueue.Enqueue(RequestProcessCircuitChangedWorkId, circuitChanged.File);
        }

        /// <summary>
        /// Without a primary composite session a refresh would return at once, so none is queued.
        /// </summary>
        private void HandleCircuitInformationProviderCircuitInformationReset(object sender, EventArgs eventArgs)
        {
            if (this.CompositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }
            RequestEosDataRefresh();
        }

        private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            RequestEosDataRefresh();
        }

        /// <summary>
        /// Waits until the primary session's parameters include the reference identifier, then
        /// queues a statistics request and removes itself, so each subscription made in
        /// HandleSessionServiceCompositeSessionLoaded fires at most one request.
        /// </summary>
        private void HandleCompositeSessionControllerParametersChanged(object sender, EventArgs e)
        {
            var session = (ICompositeSessionController)sender;
            if (!session.IsPrimary || !session.Parameters.Any(p => p.Identifier.Equals(this.eosParameterIdentifier)))
            {
                return;
            }
            MakeEosDataRequests(CompositeSessionContainerController);
            session.ParametersChanged -= HandleCompositeSessionControllerParametersChanged;
        }

        /// <summary>
        /// Ends a statistics batch: pushes every ready controller's statistics into the display
        /// cache for the displayed range, empties eosResults, marks the long-running work item
        /// finished and raises EosStatisticsCompleted. ProcessEosRequests also calls it directly
        /// with null arguments when there is nothing to request.
        /// </summary>
        private void HandleEosStatisticsCompleted(object sender, EventArgs e)
        {
            List<IParameterController> parametersUpdated = new List<IParameterController>();

            if (this.eosResults.Any())
            {
                // Snapshot of the displayed range in primary session coordinates; non-primary
                // sessions shift or replace it in the update methods.
                var lastDisplayedTimebase = new DataRange(
                    this.timebaseValidator.DisplayedStartNanoValue,
                    this.timebaseValidator.DisplayedEndNanoValue,
                    this.timebaseValidator.DisplayedSampleCount);

                var compositeSessionContainerController = CompositeSessionContainerController;
                if (compositeSessionContainerController != null)
                {
                    foreach (var eosResult in this.eosResults)
                    {
                        var parameterController = eosResult.Value;
                        // Controllers of non-primary sessions need their own session controller to
                        // resolve offsets or the compare lap.
                        if (compositeSessionContainerController.PrimaryCompositeSession.Key != parameterController.CompositeSessionKey)
                        {
                            var compositeSessionController = compositeSessionContainerController.CompositeSessions.FirstOrDefault(s => s.Key == parameterController.CompositeSessionKey);
                            if (compositeSessionController == null)
                            {
                                this.logger.Error("Unable to find Composite Session for Parameter Controller when updating EoS Cache");
                                continue;
                            }

                            // Composite Sessions
                            if (compositeSessionController.SessionCompareMode.IsLapMode())
                            {
                                // In lap compare mode a session shows a single compare lap rather
                                // than a shifted range, so only that lap's statistic is written.
                                UpdateCacheForCompareLap(parametersUpdated, compositeSessionController, parameterController, lastDisplayedTimebase);
                            }
                            else
                            {
                                UpdateCacheForRange(parametersUpdated, parameterController, lastDisplayedTimebase, compositeSessionController);
                            }
                        }
                        else
                        {
                            // The primary session uses the displayed range with no offset.
                            UpdateCacheForRange(parametersUpdated, parameterController, lastDisplayedTimebase, compositeSessionContainerController.PrimaryCompositeSession);
                        }
                    }
                }
            }

            // Cleared even when the container is null so results of this batch do not carry into
            // the next one.
            this.eosResults.Clear();
            // Marks the long-running statistics work item as finished on the queue.
            this.WorkQueue.LongRunningWorkCompleted(RequestEosStatisticsWorkId);
            // Raised even with an empty list, so listeners see the end of every batch.
            this.EosStatisticsCompleted?.Invoke(this, new EosStatisticsCompletedEventArgs(parametersUpdated));
        }

        /// <summary>
        /// Fired by a controller when one lap's statistic is ready; results for sessions no longer
        /// in the current container are dropped, others are cached and the controller queued for
        /// the display update.
        /// </summary>
        private void HandleParameterControllerEosStatisticDataRequestComplete(object sender, IEosStatistic eosStatistic)
        {
            if (sender is IParameterController parameterController)
            {
                if (CompositeSessionContainerController?.CompositeSessions.FirstOrDefault(s => s.Key == parameterController.CompositeSessionKey) == null)
                {
                    return;
                }
                this.eosCache.AddToCache(parameterController.CompositeSessionKey, parameterController.InstanceIdentifier, eosStatistic);
                this.eosResults.TryAdd(parameterController.InstanceIdentifier, parameterController);
            }
        }

        /// <summary>
        /// Keeps the completion subscription and eosParameterCount in step with trend type changes.
        /// Example: a controller changing from EndOfStraight to another type is unsubscribed and
        /// the count falls by one; a change to EndOfStraight subscribes it and adds one.
        /// </summary>
        private void HandleParameterControllerTrendTypeChanged(object sender, ValueChangedEventArgs<TrendType> e)
        {
            if (e.OldValue == TrendType.EndOfStraight)
            {
                ((IParameterController)sender).EosStatisticRequestComplete -= HandleParameterControllerEosStatisticDataRequestComplete;
                this.eosParameterCount--;
            }
            else if (e.NewValue == TrendType.EndOfStraight)
            {
                ((IParameterController)sender).EosStatisticRequestComplete += HandleParameterControllerEosStatisticDataRequestComplete;
                this.eosParameterCount++;
            }
        }

        /// <summary>
        /// New controllers of type EndOfStraight are counted and subscribed at once; every new
        /// controller is watched for later trend type changes.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            var pc = e.Parameter;
            if (pc.TrendType == TrendType.EndOfStraight)
            {
                pc.EosStatisticRequestComplete += HandleParameterControllerEosStatisticDataRequestComplete;
                this.eosParameterCount++;
            }
            pc.TrendTypeChanged += HandleParameterControllerTrendTypeChanged;
        }

        /// <summary>
        /// Reverses HandleParameterSetProviderParameterControllerAdded for the removed controller,
        /// using its current trend type.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            var pc = e.Parameter;

            if (pc.TrendType == TrendType.EndOfStraight)
            {
                pc.EosStatisticRequestComplete -= HandleParameterControllerEosStatisticDataRequestComplete;
                this.eosParameterCount--;
            }
            e.Parameter.TrendTypeChanged -= HandleParameterControllerTrendTypeChanged;
        }

        /// <summary>
        /// Applies the new backfill interval to the existing throttler instead of creating a new
        /// one.
        /// </summary>
        private void HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged(object sender, MaximumUpdateIntervalsChangedEventArgs e)
        {
            this.backfillWorkThrottler.UpdateInterval = TimeSpan.FromMilliseconds(e.MaximumUpdateIntervals.BackfillDataRequestsUpdateInterval);
        }

        /// <summary>
        /// Reacts only while retrieval is on, for the current container and for its primary
        /// session; subscribes to that session's ParametersChanged so a request follows once the
        /// reference parameter appears, then queues a refresh.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            var currentCsc = this.CompositeSessionContainerController;
            if(!this.ShouldRetrieveData || !IsPrimaryCompositeSessionAvailable() || currentCsc == null)
            {
                return;
            }

            if (e.CompositeSessionContainerController.InstanceIdentifier != currentCsc.InstanceIdentifier)
            {
                return;
            }

            var compositeSession = e.CompositeSessionController;
            if (compositeSession == null || !compositeSession.IsPrimary)
            {
                return;
            }

            SubscribeToCompositeSessionControllerEvents(e.CompositeSessionController);

            RequestEosDataRefresh();
        }

        /// <summary>
        /// An unloaded session of the current container has its statistics removed from the local
        /// EoS cache through the queue.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            if(!this.shouldRetrieveData)
            {
                return;
            }

            var currentCsc = this.CompositeSessionContainerController;
            if (currentCsc == null)
            {
                return;
            }

            if (e.CompositeSessionContainerInstanceIdentifier != currentCsc.InstanceIdentifier)
            {
                return;
            }

            RequestRemoveSessionFromCache(e.CompositeSessionKey);
        }

        /// <summary>
        /// Detaches the ParametersChanged handler before the session goes away.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs e)
        {
            UnsubscribeFromCompositeSessionControllerEvents(e.CompositeSessionController);
        }

        /// <summary>
        /// Delivered on the UI thread; the display cache cleanup is queued rather than done here.
        /// </summary>
        private void HandleToggleGlobalSessionEnabled(ToggleGlobalSessionEnabled data)
        {
            WorkQueue.Enqueue(RequestClearDisplayCacheForSessionWorkId);
        }

        /// <summary>
        /// True only when circuit data is set and the main straight bounds are ordered and
        /// non-negative. Example: start 100, end 900 gives true; start -1, or end 100 with start
        /// 100, gives false.
        /// </summary>
        private bool IsMainStraightValid()
        {
            if (this.circuitData == null)
            {
                return false;
            }

            var start = circuitData.Circuit.MainStraightStart;
            var end = circuitData.Circuit.MainStraightEnd;
            return start >= 0 && end > start;
        }

        /// <summary>
        /// False when there is no container as well as when the container reports no primary
        /// session.
        /// </summary>
        private bool IsPrimaryCompositeSessionAvailable() => this.CompositeSessionContainerController?.IsPrimaryCompositeSessionAvailable() ?? false;

        /// <summary>
        /// Each tick drops cached statistics of active sessions so their laps are requested again
        /// as the live data grows; it does not itself queue a request. It then schedules the next
        /// tick while retrieval is on.
        /// </summary>
        private void ProcessBackfillDataUpdate()
        {
            if (eosParameterCount > 0 && this.CompositeSessionContainerController is { } container)
            {
                foreach (var session in container.CompositeSessions.Where(s => s.State == SessionState.Active))
                {
                    eosCache.RemoveSessionFromCache(session.Key);
                }
            }

            if (ShouldRetrieveData)
            {
                WorkQueue.Enqueue(RequestBackfillDataUpdateWorkId);
            }
        }

        /// <summary>
        /// Refreshes when no circuit is loaded yet or when the changed file matches the current
        /// circuit's file under a case-insensitive current-culture comparison; changes to other
        /// circuit files are ignored.
        /// </summary>
        private void ProcessCircuitChanged(string circuitDataFile)
        {
            if (circuitData == null || string.Compare(circuitData.File, circuitDataFile, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                RequestEosDataRefresh();
            }
        }

        /// <summary>
        /// Builds the lap-to-controllers request map for the primary session and every enabled
        /// non-primary session, then asks the statistics controller for the missing laps. Whenever
        /// there is nothing to request it completes the batch itself so the long-running work item
        /// is still closed.
        /// </summary>
        private void ProcessEosRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            var primarySessionController = compositeSessionContainerController?.PrimaryCompositeSession;
            if (primarySessionController == null)
            {
                // report eos data request is complete
                HandleEosStatisticsCompleted(this, null);
                return;
            }

            // Passed to the statistics controller so a live primary session is handled as such.
            var sessionIsLive = (primarySessionController.State == SessionState.Active);

            if (this.ParameterSetProvider.ParameterSetControllers.Count == 0)
            {
                // report eos data request is complete
                HandleEosStatisticsCompleted(this, null);
                return;
            }

            var eosReferenceParameterSetController = GetEosReferenceParameterSetController(compositeSessionContainerController);
            if (eosReferenceParameterSetController == null)
            {
                // report eos data request is complete
                HandleEosStatisticsCompleted(this, null);
                return;
            }

            // usually EosDataRequestsManager will already have circuit data set, but sometimes it doesn't. Retrieve it now
            if (circuitData == null)
            {
                // Statistics cached while circuitData was null were requested with 0, 0 main
                // straight bounds, so the cache is cleared once real bounds are known.
                if (SetupCircuitData())
                {
                    this.eosCache.ClearCache();
                }
                else
                {
                    this.logger.Error("EosDataRequestsManager is calculating EoS statistics without valid circuit data, defaulting to using the full lap instead of main straight");
                }
            }

            // Laps are matched through LapIdentifierEqualityComparer, so laps that compare equal
            // share one request list.
            var parameterControllersByLapRequests = new Dictionary<ILap, IEnumerable<IParameterController>>(new LapIdentifierEqualityComparer());

            // Get primary composite session request laps
            GetParameterControllersByLapRequests(
                primarySessionController,
                parameterControllersByLapRequests,
                primarySessionController.GetLapsForCurrentTimebase().ToList(),
                this.ParameterSetProvider.AvailablePrimaryParameterControllers);

            // Get Composite Sessions request laps
            foreach (var compositeSessionController in compositeSessionContainerController.CompositeSessions)
            {
                // The primary session was handled above, and disabled sessions are not displayed.
                if (compositeSessionController.IsPrimary ||
                    !compositeSessionController.Enabled)
                {
                    continue;
                }
                
                List<ILap> lapsForCurrentTimebase;
                // In lap compare mode the session shows just the compare lap; without one the
                // session is skipped.
                if (compositeSessionController.SessionCompareMode.IsLapMode())
                {
                    // If compareLap is null skip out
                    var comparedLap = compositeSessionController.GetLap(compositeSessionController.CompareLapId, compositeSessionController.CompareLapSessionKey);
                    if (comparedLap == null)
                    {
                        continue;
                    }

                    lapsForCurrentTimebase = new List<ILap> { comparedLap };
                }
                else
                {
                    lapsForCurrentTimebase = compositeSessionController.GetLapsForCurrentTimebase().ToList();
                }

                // Only controllers belonging to this session are considered for its laps.
                GetParameterControllersByLapRequests(
                    compositeSessionController,
                    parameterControllersByLapRequests,
                    lapsForCurrentTimebase,
                    this.ParameterSetProvider.AvailableParameterControllers.Where(p => p.CompositeSessionKey == compositeSessionController.Key));
            }

            // Check if there is a request for work
            if (parameterControllersByLapRequests.Any())
            {
                // With invalid circuit data both main straight bounds are sent as 0.
                var mainStraightValid = this.IsMainStraightValid();
                this.statisticsController.RefreshEosStatistics(
                    primarySessionController,
                    eosReferenceParameterSetController,
                    this.workbookXMappingInstance,
                    sessionIsLive,
                    parameterControllersByLapRequests,
                    mainStraightValid ? this.circuitData.Circuit.MainStraightStart : 0,
                    mainStraightValid ? this.circuitData.Circuit.MainStraightEnd : 0);
            }
            else
            {
                // report eos data request is complete
                HandleEosStatisticsCompleted(this, null);
            }
        }

        /// <summary>
        /// Removes the controller's cached statistics, then queues a full refresh, which also
        /// clears the whole EoS cache and the display cache entries.
        /// </summary>
        private void ProcessRefreshCalculatedParameters(IParameterController parameterController)
        {
            this.eosCache.RemoveParameterControllerFromCache(parameterController);
            RequestEosDataRefresh();
        }

        private void ProcessRemoveSessionFromCache(CompositeSessionKey sessionKey)
        {
            this.eosCache.RemoveSessionFromCache(sessionKey);
        }

        /// <summary>
        /// Removes display cache entries of every available EndOfStraight controller, in all
        /// sessions.
        /// </summary>
        private void RemoveEosParametersFromDisplayCache()
        {
            var parameterControllers = this.ParameterSetProvider.AvailableParameterControllers.Where(p => p.TrendType == TrendType.EndOfStraight);
            foreach (var parameterController in parameterControllers)
            {
                this.displayCache.RemoveParameterFromCache(parameterController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Same as above, limited to controllers of one composite session.
        /// </summary>
        private void RemoveEosParametersFromDisplayCache(CompositeSessionKey compositeSessionKey)
        {
            var parameterControllers = this.ParameterSetProvider.AvailableParameterControllers.Where(p => p.TrendType == TrendType.EndOfStraight &&
                p.CompositeSessionKey == compositeSessionKey);
            foreach (var parameterController in parameterControllers)
            {
                this.displayCache.RemoveParameterFromCache(parameterController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Clears display cache entries of every disabled session of the current container; enabled
        /// sessions are untouched.
        /// </summary>
        private void RemoveEosParametersFromDisplayCacheForDisabledSessions()
        {
            var compositeSessionContainerController = CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                return;
            }

            var disabledSessions = compositeSessionContainerController.CompositeSessions.Where(s => !s.Enabled);
            foreach (var disabledSession in disabledSessions)
            {
                RemoveEosParametersFromDisplayCache(disabledSession.Key);
            }
        }

        private void RequestEosDataRefresh()
        {
            this.WorkQueue.Enqueue(RequestEosDataRefreshWorkId);
        }

        private void RequestRemoveSessionFromCache(CompositeSessionKey sessionKey)
        {
            WorkQueue.Enqueue(RequestRemoveSessionFromEosCacheWorkId, sessionKey);
        }

        /// <summary>
        /// Resolves the primary session's circuit using the global resolution mode and stores a
        /// clone; resolution errors are collected but not read here. On failure the previous
        /// circuitData is kept.
        /// </summary>
        private bool SetupCircuitData()
        {
            IList<CircuitResolutionErrors> circuitResolutionErrors = new List<CircuitResolutionErrors>();
            var result = this.circuitInformationProvider.TryGetCircuitForCompositeSession(this.CompositeSessionContainerController?.PrimaryCompositeSession, CircuitInformationProvider.GlobalCircuitResolutionMode, out var newCircuitData, ref circuitResolutionErrors);
            if (!result)
            {
                return false;
            }

            // ALWAYS clone the circuit data, since it can be edited.
            circuitData = newCircuitData.Clone() as CircuitData;
            // The as-cast yields null if Clone returns another type, leaving circuitData null.
            if (circuitData == null)
            {
                logger.Error("EosDataRequestsManager CircuitInformationProvider returned null Circuit Data");
                return false;
            }

            var circuit = circuitData.Circuit;
            logger.Information($"EosDataRequestsManager Circuit Data Set with Main Straight of ({circuit.MainStraightStart}, {circuit.MainStraightEnd}) ");
            return true;
        }

        /// <summary>
        /// Order matters: caches are cleared first, the reference identifier must be set before
        /// MakeEosDataRequests and its filter check it, and the mapping and circuit data must be in
        /// place before statistics run. Nothing happens without a primary composite session.
        /// </summary>
        private void SetupEosData()
        {
            if (this.CompositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }

            this.eosCache.ClearCache();
            RemoveEosParametersFromDisplayCache();
            SetupEosReferenceParameter();
            SetupXAxisMappingInstance();
            SetupCircuitData();
            MakeEosDataRequests(this.CompositeSessionContainerController);
        }

        /// <summary>
        /// Re-reading the identifier always forces the reference controller to be resolved again.
        /// </summary>
        private void SetupEosReferenceParameter()
        {
            this.eosParameterIdentifier = this.circuitInformationProvider.EosReferenceParameter;
            this.requiresEosReferenceParameterResolution = true;
        }

        /// <summary>
        /// Looks up the mapping named by the circuit service's workbook x-axis mapping name and
        /// creates its instance for the current container; any failed step returns false and keeps
        /// the previous instance.
        /// </summary>
        private bool SetupXAxisMappingInstance()
        {
            if (string.IsNullOrEmpty(circuitService.WorkbookXAxisMappingName))
            {
                return false;
            }

            var workbookXMapping = this.xAxisMappingsController.XAxisMappings.FirstOrDefault(mapping => mapping.Name == circuitService.WorkbookXAxisMappingName);
            if (workbookXMapping == null)
            {
                return false;
            }

            var compositeSessionContainerController = CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                return false;
            }

            this.workbookXMappingInstance = this.xAxisMappingsController.GetXAxisMappingInstanceFor(workbookXMapping, compositeSessionContainerController);
            return true;
        }

        /// <summary>
        /// True when the live lap should be skipped: no valid main straight, no mapping instance,
        /// or the lap length through the mapping is at most MainStraightEnd. Example:
        /// MainStraightEnd 800 with a lap length of 650 skips the lap; 1200 lets it be requested.
        /// </summary>
        private bool ShouldIgnoreLiveLap(ILap lap, ICompositeSessionController compositeSessionController)
        {
            if (!IsMainStraightValid())
            {
                return true;
            }
            if (this.workbookXMappingInstance == null
                && !SetupXAxisMappingInstance())
            {
                return true;
            }
            return workbookXMappingInstance.GetLapLength(compositeSessionController, lap) <= circuitData.Circuit.MainStraightEnd;
        }

        private void SubscribeToCompositeSessionContainerControllerEvents()
        {
            var compositeSessionContainerController = CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                return;
            }

            compositeSessionContainerController.PrimaryCompositeSessionChanged += HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
        }

        /// <summary>
        /// Subscribes any non-null session to ParametersChanged; the return value only reports
        /// whether it is the current primary session.
        /// </summary>
        private bool SubscribeToCompositeSessionControllerEvents(ICompositeSessionController compositeSession)
        {
            if (compositeSession == null)
            {
                return false;
            }

            compositeSession.ParametersChanged += HandleCompositeSessionControllerParametersChanged;
            var primaryCompositeSession = CompositeSessionContainerController?.PrimaryCompositeSession;
            if (primaryCompositeSession == null ||
                compositeSession.InstanceIdentifier != primaryCompositeSession.InstanceIdentifier)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Controllers already present when subscribing are counted here, since
        /// ParameterControllerAdded only reports later additions.
        /// </summary>
        private void SubscribeToEvents()
        {
            ParameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;

            foreach (var parameter in ParameterSetProvider.ParameterSetControllers.SelectMany(x => x.ParameterControllers))
            {
                if (parameter.TrendType == TrendType.EndOfStraight)
                {
                    parameter.EosStatisticRequestComplete += HandleParameterControllerEosStatisticDataRequestComplete;
                    this.eosParameterCount++;
                }
                parameter.TrendTypeChanged += HandleParameterControllerTrendTypeChanged;
            }

            this.sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            this.sessionService.CompositeSessionUnloading += HandleSessionServiceCompositeSessionUnloading;

            this.circuitInformationProvider.CircuitInformationReset += HandleCircuitInformationProviderCircuitInformationReset;
            this.circuitService.CircuitChanged += HandleCircuitChanged;
            this.statisticsController.EosStatisticsRequestCompleted += HandleEosStatisticsCompleted;

            this.performanceSettingsProvider.MaximumUpdateIntervalsChanged += HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged;
        }

        /// <summary>
        /// The subscription lives in disposables and ends when they are disposed.
        /// </summary>
        private void SubscribeToSignals()
        {
            this.disposables.AddSubscriptionOnUiThread<ToggleGlobalSessionEnabled>(this.signalBus, HandleToggleGlobalSessionEnabled);
        }

        private void UnsubscribeFromCompositeSessionContainerControllerEvents()
        {
            var compositeSessionContainerController = CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                return;
            }

            compositeSessionContainerController.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
        }

        private void UnsubscribeFromCompositeSessionControllerEvents(ICompositeSessionController compositeSession)
        {
            if (compositeSession == null)
            {
                return;
            }
            compositeSession.ParametersChanged -= HandleCompositeSessionControllerParametersChanged;
        }

        /// <summary>
        /// Mirrors SubscribeToEvents, also dropping the container subscription; eosParameterCount
        /// is left as it is.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            ParameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;

            foreach (var parameter in ParameterSetProvider.ParameterSetControllers.SelectMany(x => x.ParameterControllers))
            {
                if (parameter.TrendType == TrendType.EndOfStraight)
                {
                    parameter.EosStatisticRequestComplete -= HandleParameterControllerEosStatisticDataRequestComplete;
                }
                parameter.TrendTypeChanged -= HandleParameterControllerTrendTypeChanged;
            }

            this.sessionService.CompositeSessionLoaded -= HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;
            this.sessionService.CompositeSessionUnloading -= HandleSessionServiceCompositeSessionUnloading;

            this.circuitInformationProvider.CircuitInformationReset -= HandleCircuitInformationProviderCircuitInformationReset;
            this.circuitService.CircuitChanged -= HandleCircuitChanged;
            this.statisticsController.EosStatisticsRequestCompleted -= HandleEosStatisticsCompleted;

            this.performanceSettingsProvider.MaximumUpdateIntervalsChanged -= HandlePerformanceSettingsProviderMaximumUpdateIntervalsChanged;

            UnsubscribeFromCompositeSessionContainerControllerEvents();
        }

        /// <summary>
        /// Writes the compare lap's statistic to the display cache against the primary range;
        /// skipped when there is no compare lap, the lap has no end time yet, or its statistic is
        /// not cached.
        /// </summary>
        private void UpdateCacheForCompareLap(IList<IParameterController> parametersUpdated, ICompositeSessionController secondaryCompositeSession, IParameterController parameterController, IDataRange primarySessionDataRange)
        {
            var comparedLap = secondaryCompositeSession.GetLap(secondaryCompositeSession.CompareLapId, secondaryCompositeSession.CompareLapSessionKey);
            if (comparedLap == null
                || !comparedLap.EndTime.HasValue
                || !this.eosCache.TryGetEosStatistic(parameterController.CompositeSessionKey, parameterController.InstanceIdentifier, comparedLap, out var eosStatistic))
            {
                return;
            }

            this.displayCache.UpdateCacheWithEosParameterDataForCompareLap(parameterController.InstanceIdentifier, parameterController.CompositeSessionKey, eosStatistic, primarySessionDataRange);
            parametersUpdated.Add(parameterController);
        }

        /// <summary>
        /// Shifts the displayed range into a non-primary session's coordinates, converts it to
        /// time, reads ordered cached statistics in that range and writes them to the display cache
        /// in the current axis mode. Example in time mode: range 1000..5000, DefaultOffset 200 and
        /// ManualOffset.Time 50 give offset 250 and range 1250..5250.
        /// </summary>
        private void UpdateCacheForRange(IList<IParameterController> parametersUpdated, IParameterController parameterController, IDataRange primarySessionDataRange, ICompositeSessionController compositeSession)
        {
            long offset = 0;
            var dataRange = primarySessionDataRange;
            if (!compositeSession.IsPrimary)
            {
                // The degenerate case where we have a non-primary secondary session AND we move it so the first lap aligns. So we apply the offset to EoS.
                offset = this.inGenericXAxisMode
                    ? compositeSession.ManualOffset.Generic.ToGenericXAxisNanoValue()
                    : compositeSession.DefaultOffset + compositeSession.ManualOffset.Time;
                dataRange = new DataRange(primarySessionDataRange.Start + offset, primarySessionDataRange.End + offset, primarySessionDataRange.SampleCount);
            }

            // The EoS cache is queried with time-based ranges, so generic ranges are converted
            // first.
            var timeBasedDataRange = GetTimeBasedDataRangeFromGenericXAxisBasedRange(dataRange, compositeSession);
            var eosStatistics = this.eosCache.GetOrderedEosStatisticsInRange(parameterController.CompositeSessionKey, parameterController.InstanceIdentifier, timeBasedDataRange);
            if (eosStatistics.Any())
            {
                // The cache extents are time-based and are converted to the generic axis when in
                // generic mode.
                var timeBasedExtents = this.eosCache.GetCacheExtents(parameterController.CompositeSessionKey, parameterController.InstanceIdentifier);

                if (this.inGenericXAxisMode)
                {
                    this.displayCache.UpdateCacheWithEosParameterDataForGenericXAxisDataRange(
                        parameterController.InstanceIdentifier,
                        parameterController.CompositeSessionKey,
                        eosStatistics,
                        dataRange,
                        GetGenericXAxisBasedDataRangeFromTimeBasedRange(timeBasedExtents, compositeSession),
                        offset: offset,
                        this.workbookXMappingInstance,
                        builder: compositeSession);
                }
                else
                {
                    this.displayCache.UpdateCacheWithEosParameterDataForTimeBasedDataRange(
                        parameterController.InstanceIdentifier,
                        parameterController.CompositeSessionKey,
                        eosStatistics,
                        dataRange,
                        timeBasedExtents,
                        offset: offset);
                }

                // Only controllers that had statistics in range are reported as updated.
                parametersUpdated.Add(parameterController);
            }
        }
    }
}
