using System;
using System.Reactive.Concurrency;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRanges
{
    /// <summary>
    /// Validates the timebase for the latest range asked for, one validation at a time on the task pool; a finished
    /// validation that left a valid timebase is reported once by <see cref="Update"/>, so that data is requested for it.
    /// </summary>
    internal sealed class DataRangesManager : DisposableBase, IDataRangesManager
    {
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IDisplayCache displayCache;
        private readonly ILogger logger;
        private readonly ISessionValidator sessionValidator;
        private readonly ISignalQueueService<DataRangesUpdateContext> signalQueueService;
        private readonly ITimebaseValidator timebaseValidator;
        /// <summary>
        /// State read and written both by the queued signal handlers and by Update.
        /// </summary>
        private readonly DataRangesUpdateContext updateContext = new DataRangesUpdateContext();

        public DataRangesManager(
            ISessionValidator sessionValidator,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ITimebaseValidator timebaseValidator,
            IDisplayCache displayCache,
            ILogger logger)
        {
            this.sessionValidator = sessionValidator;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.timebaseValidator = timebaseValidator;
            this.displayCache = displayCache;
            this.logger = logger;
            // Work on the task pool reports completion by enqueuing a signal into this queue
            // rather than by writing updateContext.
            this.signalQueueService = new SignalQueueService<DataRangesUpdateContext>(logger);
        }

        public long CurrentLeftToRightTimebaseEnd { get; set; }

        public long CurrentLeftToRightTimebaseStart { get; set; }

        public void ClearPendingUpdates()
        {
            // Clearing is queued like any other signal, so it takes effect at the next Update
            // rather than at once.
            this.signalQueueService.Enqueue<ClearDataRangesQueue>();
        }

        /// <summary>
        /// The left-to-right window; the session's timebase while no window has been set.
        /// </summary>
        public void GetCurrentLeftToRightTimeRange(ICompositeSessionController session, bool inGenericXAxisMode, out long start, out long end)
        {
            start = this.CurrentLeftToRightTimebaseStart;
            end = this.CurrentLeftToRightTimebaseEnd;
            // An empty or inverted window (end <= start), such as the initial 0 to 0, falls back
            // to the session's timebase. With no session the stored values are returned as they
            // are.
            if (end <= start && session != null)
            {
                start = session.Timebase.Start;
                end = session.Timebase.End;
            }
        }

        public void Update(TimeSpan elapsedTime, bool inGenericXAxisMode, bool isComputingTimeDelta, int throttleDataRequestsCurrentInterval, int sampleCount, bool drawLeftToRight, long lapDuration, long lapDistance, long? currentLapStartTime, double livePrivateTimebaseGenericInterval, out bool timebaseIsValid)
        {
            // Queued signals are applied first, so a completion posted by the task pool is seen in
            // this same call.
            this.signalQueueService.Update(this.updateContext, elapsedTime);

            // A valid timebase is reported once, for the validation that found it.
            timebaseIsValid = this.updateContext.TimebaseIsValid;
            this.updateContext.TimebaseIsValid = false;

            var updateDataRange = this.updateContext.MostRecentUpdateDataRangeSignal;
            // Only one validation runs at a time. A non-empty task id means one is still pending,
            // and the latest range request waits until its completion clears the id.
            if (this.IsDisposed || this.updateContext.CurrentUpdateDataRangeTaskId != Guid.Empty || updateDataRange == null)
            {
                return;
            }

            var taskId = Guid.NewGuid();
            // The closure captures this call's arguments, so the validation uses them as they were
            // when it was scheduled.
            Scheduler.Schedule(this.dispatcherSchedulerProvider.TaskPool, () =>
            {
                var valid = false;
                try
                {
                    var compositeSessionContainerController = updateDataRange.CompositeSessionContainerController;
                    var session = updateDataRange.Session;
                    // A null session, or a session the validator rejects, leaves valid false, but
                    // completion is still posted.
                    if (session != null && this.sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                    {
                        long start;
                        long end;
                        if (drawLeftToRight)
                        {
                            this.GetCurrentLeftToRightTimeRange(session, inGenericXAxisMode, out start, out end);
                        }
                        else if (updateDataRange.IsLive && updateDataRange.LivePrivateTimebaseInterval > 0)
                        {
                            // A live window keeps its width and ends at the live end.
                            end = session.Timebase.End;
                            // For example, an end of 10,000 with an interval of 2,500 gives a
                            // window from 7,500 to 10,000.
                            start = end - updateDataRange.LivePrivateTimebaseInterval;
                        }
                        else
                        {
                            start = session.Timebase.Start;
                            end = session.Timebase.End;
                        }

                        this.timebaseValidator.ValidateTimebase(compositeSessionContainerController, session, this.displayCache, isComputingTimeDelta, throttleDataRequestsCurrentInterval, inGenericXAxisMode, start, end, sampleCount, false, drawLeftToRight, lapDistance, livePrivateTimebaseGenericInterval);
                        valid = this.timebaseValidator.TimebaseIsValid;
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and not rethrown, so a failed validation is reported
                    // as invalid through the finally block.
                    this.logger.Error("Failed to update the waveform data range", exception);
                }
                finally
                {
                    // Always posted, so the task id clears and the next range can be validated.
                    this.signalQueueService.Enqueue(new UpdateDataRangeCompleted(taskId, valid));
                }
            });

            // Cleared once scheduled, so the same request is not validated twice; a request queued
            // later is taken up after this task's completion clears the id.
            this.updateContext.MostRecentUpdateDataRangeSignal = null;
            // UpdateDataRangeCompleted carries this same id back through the queue.
            this.updateContext.CurrentUpdateDataRangeTaskId = taskId;
        }

        public void UpdateDataRange(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController session, bool isLive, long livePrivateTimebaseInterval)
        {
            // Only queued; the range is picked up by a later Update.
            this.signalQueueService.Enqueue(new UpdateDataRange(compositeSessionContainerController, session, isLive, livePrivateTimebaseInterval));
        }

        protected override void OnDisposeManagedResources()
        {
            // Drops any pending request, so Update has nothing new to schedule after disposal.
            this.updateContext.MostRecentUpdateDataRangeSignal = null;
        }
    }
}
