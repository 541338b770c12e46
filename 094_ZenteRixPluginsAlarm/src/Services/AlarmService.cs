/*
 * Turns requests to run alarms over time ranges into batched sample requests, using one work queue
 * for live sessions and one for every other run method. The public methods build or reuse alarm
 * sessions, store them, and hand each session and range to Enqueue, which posts it to the matching
 * queue. A queue processor adds the item to a pending list and, if that list was empty, posts one
 * throttled processing item. That item groups the pending data by session and runs each merged
 * range through RunAlarm, which starts a sample request or queues the range again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Core.Extensions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Plugins.Alarm.Stores;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal sealed class AlarmService : WorkQueuesUpdateableBase, IAlarmService
    {
        /// <summary>
        /// Work item ids shared by every instance: each Queue id carries one AlarmData into a
        /// pending list, and each Process id triggers a batch run over that list.
        /// </summary>
        private static readonly Guid QueueHistoricAlarmWorkId = Guid.NewGuid();
        private static readonly Guid QueueLiveAlarmWorkId = Guid.NewGuid();
        private static readonly Guid ProcessHistoricAlarmsWorkId = Guid.NewGuid();
        private static readonly Guid ProcessLiveAlarmsWorkId = Guid.NewGuid();

        /// <summary>
        /// Pending data for each queue, filled by the Add…AlarmDataToProcess processors and emptied
        /// at the end of ProcessAlarms. An empty list means no processing item has been posted yet
        /// for the current batch.
        /// </summary>
        private readonly IList<AlarmData> historicAlarmDataToProcess = new List<AlarmData>();
        private readonly IList<AlarmData> liveAlarmDataToProcess = new List<AlarmData>();
        private readonly IAlarmParameterService alarmParameterService;
        private readonly IAlarmSessionStore alarmSessionStore;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IWorkThrottlerFactory workThrottlerFactory;
        private readonly IAlarmRequestTimeRangeFactory alarmRequestTimeRangeFactory;
        private readonly IAlarmInfosProvider alarmInfosProvider;
        /// <summary>
        /// Assigned in OnRegisterWorkQueues; Enqueue and the Add… methods post to them, so they
        /// must be set before any of those run.
        /// </summary>
        private IWorkQueue historicWorkQueue;
        private IWorkQueue liveWorkQueue;

        #region Constructor(s)

        public AlarmService(IComponentResolver componentResolver,
                            ISessionService sessionService,
                            IAlarmSessionStore alarmSessionStore,
                            IAlarmParameterService alarmParameterService,
                            ISignalBus signalBus,
                            IAlarmRequestTimeRangeFactory alarmRequestTimeRangeFactory,
                            IAlarmInfosProvider alarmInfosProvider) : base(componentResolver, null)
        {
            this.sessionService = sessionService;
            this.alarmSessionStore = alarmSessionStore;
            this.alarmParameterService = alarmParameterService;
            this.signalBus = signalBus;
            this.alarmRequestTimeRangeFactory = alarmRequestTimeRangeFactory;

            workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
            this.alarmInfosProvider = alarmInfosProvider;

            InitialiseUpdateable(true);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Drops invalid ranges, then picks the queue by run method: only Live goes to the live
        /// queue, while FromCursorToEnd, CurrentTimeBase and Session all go to the historic one.
        /// Nothing runs here; the queue's processor picks the item up later.
        /// </summary>
        public void Enqueue(IAlarmSession alarmSession, TimeRange timeRange)
        {
            if (!timeRange.IsValid())
            {
                return;
            }

            if (alarmSession.AlarmRunMethod == AlarmRunMethod.Live)
            {
                liveWorkQueue.Enqueue(QueueLiveAlarmWorkId, new AlarmData(alarmSession, timeRange));
            }
            else
            {
                historicWorkQueue.Enqueue(QueueHistoricAlarmWorkId, new AlarmData(alarmSession, timeRange));
            }
        }

        /// <summary>
        /// Creates a new alarm session for every enabled alarm, for every composite session in
        /// every container, registers it in the store and queues the range that the manual method
        /// selects.
        /// </summary>
        public void EnqueueAlarmRun(ManualAlarmRunMethod manualMethod)
        {
            if (!Enum.IsDefined(typeof(ManualAlarmRunMethod), manualMethod))
            {
                throw new ArgumentOutOfRangeException(nameof(manualMethod), manualMethod, null);
            }

            foreach (ICompositeSessionContainerController container in sessionService.CompositeSessionContainerControllers)
            {
                foreach (ICompositeSessionController compositeSessionController in container.CompositeSessions)
                {
                    // The cast reuses manualMethod's numeric value as an AlarmRunMethod, so both
                    // enums must keep matching values for these members. The result depends only
                    // on the container and the method, not on the composite session.
                    IEnumerable<AlarmInfo> alarmInfos = alarmInfosProvider.GetEnabled(container, (AlarmRunMethod)manualMethod);

                    foreach (AlarmInfo alarmInfo in alarmInfos)
                    {
                        AlarmSession alarmSession;
                        TimeRange range;

                        // Each case builds the session with the run method matching the manual one
                        // and picks its range: FromCursorToEnd uses Point to EndTime,
                        // CurrentTimeBase the Timebase bounds, and Session the whole StartTime to
                        // EndTime.
                        switch (manualMethod)
                        {
                            case ManualAlarmRunMethod.FromCursorToEnd:
                                alarmSession = new AlarmSession(alarmInfo, compositeSessionController.InstanceIdentifier, compositeSessionController.SessionEpochDate, AlarmRunMethod.FromCursorToEnd, container.InstanceIdentifier);
                                range = new TimeRange(compositeSessionController.Point, compositeSessionController.EndTime);
                                break;

                            case ManualAlarmRunMethod.CurrentTimeBase:
                                alarmSession = new AlarmSession(alarmInfo, compositeSessionController.InstanceIdentifier, compositeSessionController.SessionEpochDate, AlarmRunMethod.CurrentTimeBase, container.InstanceIdentifier);
                                range = new TimeRange(compositeSessionController.Timebase.Start, compositeSessionController.Timebase.End);
                                break;

                            case ManualAlarmRunMethod.Session:
                                alarmSession = new AlarmSession(alarmInfo, compositeSessionController.InstanceIdentifier, compositeSessionController.SessionEpochDate, AlarmRunMethod.Session, container.InstanceIdentifier);
                                range = new TimeRange(compositeSessionController.StartTime, compositeSessionController.EndTime);
                                break;

                            // Only reachable for a defined member that has no case here, because
                            // undefined values were rejected at the top.
                            default:
                                throw new ArgumentOutOfRangeException(nameof(manualMethod), manualMethod, null);
                        }

                        alarmSessionStore.Add(alarmSession);
                        Enqueue(alarmSession, range);
                    }
                }
            }
        }

        /// <summary>
        /// Queues the next live range for each live-enabled alarm in the composite session's
        /// container. One live session is reused per container, composite session and alarm, so its
        /// LastRequest and LastQueuedTimeRange carry over between calls.
        /// </summary>
        public void EnqueueLiveAlarmRun(ICompositeSessionController compositeSessionController)
        {
            ICompositeSessionContainerController container = sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == compositeSessionController.CompositeSessionContainerInstanceIdentifier);

            if (container == null)
            {
                return;
            }

            foreach (AlarmInfo alarmInfo in alarmInfosProvider.GetEnabled(container, AlarmRunMethod.Live))
            {
                // AlarmInfo is compared by reference, so a different instance with equal contents
                // gets a new session.
                IAlarmSession alarmSession = alarmSessionStore.Elements.FirstOrDefault(x => x.CompositeSessionContainerIdentifier == container.InstanceIdentifier && x.CompositeSessionIdentifier == compositeSessionController.InstanceIdentifier && ReferenceEquals(x.AlarmInfo, alarmInfo) && x.AlarmRunMethod == AlarmRunMethod.Live);

                if (alarmSession == null)
                {
                    alarmSession = new AlarmSession(alarmInfo, compositeSessionController.InstanceIdentifier, compositeSessionController.SessionEpochDate, AlarmRunMethod.Live, container.InstanceIdentifier);
                    alarmSessionStore.Add(alarmSession);
                }

                // Suspended sessions stay in the store but get no new range.
                if (!alarmSession.Suspended)
                {
                    TimeRange timeRange = alarmRequestTimeRangeFactory.Create(alarmSession, compositeSessionController);
                    if (!timeRange.IsValid())
                    {
                        continue;
                    }

                    // LastQueuedTimeRange is updated only for ranges that pass the validity check,
                    // and before the range is queued.
                    alarmSession.LastQueuedTimeRange = timeRange;
                    Enqueue(alarmSession, timeRange);
                }
            }
        }

        /// <summary>
        /// Runs every alarm enabled for session load over the loaded session's own StartTime to
        /// EndTime, not the whole composite session. The sessions are created with
        /// AlarmRunMethod.Session, so they go to the historic queue.
        /// </summary>
        public void EnqueueLoadSessionAlarmRun(ICompositeSessionController compositeSessionController, ISessionController sessionController)
        {
            ICompositeSessionContainerController container = sessionService.GetCompositeSessionContainerController(compositeSessionController.Key);

            foreach (AlarmInfo alarmInfo in alarmInfosProvider.GetEnabled(container, AlarmRunMethod.SessionLoad))
            {
                AlarmSession alarmSession = new AlarmSession(alarmInfo, compositeSessionController.InstanceIdentifier, compositeSessionController.SessionEpochDate, AlarmRunMethod.Session, container.InstanceIdentifier);
                TimeRange range = new TimeRange(sessionController.StartTime, sessionController.EndTime);

                alarmSessionStore.Add(alarmSession);
                Enqueue(alarmSession, range);
            }
        }

        #endregion

        #region Overrides of WorkQueuesUpdateableBase

        /// <summary>
        /// Builds both queues the same way in two stages: the Queue id processor adds data to a
        /// pending list, and the Process id task-pool processor runs the batch under a throttler.
        /// The historic throttler uses one second and the live one 250 milliseconds.
        /// </summary>
        protected override void OnRegisterWorkQueues(IWorkQueueFactory workQueueFactory, IList<IWorkQueue> workQueues)
        {
            historicWorkQueue = workQueueFactory.Create();
            IWorkThrottler throttler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromSeconds(1));

            historicWorkQueue.AddProcessor<AlarmData>(QueueHistoricAlarmWorkId, (_, data) => { AddHistoricAlarmDataToProcess(data); });
            historicWorkQueue.AddTaskPoolProcessor(ProcessHistoricAlarmsWorkId, _ => { ProcessAlarms(false); }, throttler);
            workQueues.Add(historicWorkQueue);

            liveWorkQueue = workQueueFactory.Create();
            IWorkThrottler liveThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromMilliseconds(250));

            liveWorkQueue.AddProcessor<AlarmData>(QueueLiveAlarmWorkId, (_, data) => { AddLiveAlarmDataToProcess(data); });
            liveWorkQueue.AddTaskPoolProcessor(ProcessLiveAlarmsWorkId, _ => { ProcessAlarms(true); }, liveThrottler);
            workQueues.Add(liveWorkQueue);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Works on the pending list chosen by isLive. Data is grouped by session, for example
        /// three queued ranges for two sessions give two groups. Each group's ranges pass through
        /// MergeOverLaps and run in ascending Start order. The list is cleared only after every
        /// group has run.
        /// </summary>
        private void ProcessAlarms(bool isLive)
        {
            IList<AlarmData> dataToProcess = isLive ? liveAlarmDataToProcess : historicAlarmDataToProcess;

            IEnumerable<IGrouping<IAlarmSession, AlarmData>> groupedDuplicatedAlarmData = dataToProcess.GroupBy(x => x.AlarmSession);

            foreach (IGrouping<IAlarmSession, AlarmData> grouping in groupedDuplicatedAlarmData)
            {
                foreach (TimeRange requestRange in grouping.Select(x => x.TimeRange).MergeOverLaps().OrderBy(x => x.Start))
                {
                    RunAlarm(grouping.Key, requestRange);
                }
            }

            dataToProcess.Clear();
        }

        /// <summary>
        /// Only an item added to an empty list posts a processing item. Later items join that batch
        /// and post nothing more until ProcessAlarms clears the list.
        /// </summary>
        private void AddHistoricAlarmDataToProcess(AlarmData alarmData)
        {
            if (!historicAlarmDataToProcess.Any())
            {
                historicWorkQueue.Enqueue(ProcessHistoricAlarmsWorkId);
            }

            historicAlarmDataToProcess.Add(alarmData);
        }

        /// <summary>
        /// Live counterpart of AddHistoricAlarmDataToProcess, posting to the live queue.
        /// </summary>
        private void AddLiveAlarmDataToProcess(AlarmData alarmData)
        {
            if (!liveAlarmDataToProcess.Any())
            {
                liveWorkQueue.Enqueue(ProcessLiveAlarmsWorkId);
            }

            liveAlarmDataToProcess.Add(alarmData);
        }

        /// <summary>
        /// Starts one sample request for the range on the alarm's parameter controller, or puts the
        /// range back on the queue so a later batch tries again.
        /// </summary>
        private void RunAlarm(IAlarmSession alarmSession, TimeRange timeRange)
        {
            // Rejects negative starts, non-positive ends and negative lengths. For example, a
            // range from 0 to 0 is dropped because End must be above 0. Dropped ranges are not
            // queued again.
            if (timeRange.Start < 0 || timeRange.End <= 0 || timeRange.Length < 0)
            {
                return;
            }

            ICompositeSessionContainerController compositeSessionContainerController = sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == alarmSession.CompositeSessionContainerIdentifier);

            // If the container or composite session is no longer listed, the range is dropped
            // without a retry.
            if (compositeSessionContainerController == null)
            {
                return;
            }

            ICompositeSessionController compositeSessionController = compositeSessionContainerController.CompositeSessions.FirstOrDefault(x => x.InstanceIdentifier == alarmSession.CompositeSessionIdentifier);

            if (compositeSessionController == null)
            {
                return;
            }

            AlarmInfo alarmInfo = alarmSession.AlarmInfo;
            IEnumerable<AlarmParameter> alarmParameters = alarmParameterService.GetAlarmParameters(alarmInfo);

            AlarmParameter alarmParameter = alarmParameters.FirstOrDefault(x => x.CompositeSessionContainerIdentifier == compositeSessionContainerController.InstanceIdentifier && x.CompositeSessionIdentifier == compositeSessionController.InstanceIdentifier);

            // With no parameter yet for this container and composite session, the range is queued
            // again and retried on each later batch until a parameter is found.
            if (alarmParameter == null)
            {
                Enqueue(alarmSession, timeRange);
                return;
            }

            IAlarmSampleRequest request = alarmSession.LastRequest;

            // Only one request per session is in flight. A pending request older than 5 seconds
            // (for example, one created 6 seconds ago) is marked not pending and its own range is
            // queued again. The new range is queued again in either case and starts on a later
            // batch.
            if (request != null && request.Pending)
            {
                if (request.Created.AddSeconds(5) < DateTime.UtcNow)
                {
                    request.Pending = false;

                    Enqueue(request.AlarmSession, request.TimeRange);
                }

                Enqueue(alarmSession, timeRange);
                return;
            }

            // The range is set on the controller before RefreshSampleData is called. The returned
            // id goes into LastRequest, which the pending check above reads on the next run.
            alarmParameter.ParameterController.Start = timeRange.Start;
            alarmParameter.ParameterController.End = timeRange.End;

            // A null LastRequest means the session has made no request yet, so AlarmRunStarted is
            // sent here only for its first range.
            if (alarmSession.LastRequest == null)
            {
                signalBus.Send(new AlarmRunStarted(new AlarmRunStartedData(timeRange.Start, alarmSession.SessionEpoch, alarmInfo.AlarmDefinition.Name, compositeSessionContainerController.DisplayName, compositeSessionController.Identifier, alarmSession.AlarmRunMethod)));
            }

            Guid requestId = alarmParameter.ParameterController.RefreshSampleData();

            alarmSession.LastRequest = new AlarmSampleRequest(alarmSession, requestId, timeRange);

            alarmParameter.ParameterController.ResumeDataRetrieval();
        }

        #endregion

        /// <summary>
        /// Pairs a session with one requested range as the payload of the Queue work items.
        /// </summary>
        class AlarmData
        {
            public AlarmData(IAlarmSession alarmSession, TimeRange timeRange)
            {
                AlarmSession = alarmSession;
                TimeRange = timeRange;
            }
            public IAlarmSession AlarmSession { get; }
            public TimeRange TimeRange { get; }
        }
    }
}
