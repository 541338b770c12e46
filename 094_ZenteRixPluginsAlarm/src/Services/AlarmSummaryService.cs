/*
 * Keeps a buffer of summary view items for triggered alarms and hands newly added ones to a
 * consumer in batches. AlarmTriggered signals from the signal bus are matched to a loaded
 * composite session, turned into a view item carrying a lap name, and queued as work. Work-queue
 * processors then add, clear or relabel buffered items under one shared lock, and each processor
 * is registered as non-concurrent. GetRecentlyBufferedAlarmSummaries returns only the items beyond
 * scheduledBufferCount and then advances it, so each item is handed out once until a clear.
 * New-fastest-lap events from loaded composite sessions queue a lap-name refresh for that
 * session's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Services
{
    /// <summary>
    /// A service used to track the list of recently triggered alerts in the format needed by the Alerts Summaries viewmodel.
    /// </summary>
    internal sealed class AlarmSummaryService : WorkQueueUpdateableBase, IAlarmSummaryService, IInitialise
    {
        /// <summary>
        /// Each work id links an Enqueue call to the processor registered under the same id in
        /// OnRegisterProcessors.
        /// </summary>
        private static readonly Guid RequestAddSummaryWorkId = Guid.NewGuid();
        private static readonly Guid RequestClearAlarmSummariesWorkId = Guid.NewGuid();
        private static readonly Guid RequestUpdateCompositeSessionLapNamesWorkId = Guid.NewGuid();

        private readonly ILogger logger;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Guards viewItemBuffer and scheduledBufferCount together. The queue processors run on the
        /// task pool, so the buffer contents and the handed-out count must change as one step.
        /// </summary>
        private readonly object viewItemBufferLock = new object();
        private readonly IList<AlarmSummaryViewItem> viewItemBuffer;

        /// <summary>
        /// Number of leading buffer items already returned by GetRecentlyBufferedAlarmSummaries. It
        /// only grows until a clear resets it to zero along with the buffer.
        /// </summary>
        private int scheduledBufferCount;
        private CompositeDisposable disposables;

        public AlarmSummaryService(IComponentResolver componentResolver,
                                   ILogger logger,
                                   ISessionService sessionService,
                                   ISignalBus signalBus)
            : base(componentResolver, nameof(AlarmSummaryService))
        {
            this.logger = logger;
            this.sessionService = sessionService;
            this.signalBus = signalBus;
            InitialiseUpdateable(true);
            this.SubscribeToEvents();
            this.SubscribeToSignals();
            viewItemBuffer = new List<AlarmSummaryViewItem>();
        }

        public event EventHandler<AlarmSummaryAddedEventArgs> AlarmSummaryAdded;

        public Priority InitialisationPriority => Priority.VeryHigh;

        public string InitialisationText => $"Initialising {nameof(AlarmSummaryService)}";

        public void ClearAlarmSummaries()
        {
            // The clear runs later in the queue processor, not on the caller's thread, so the
            // buffer may still hold items when this returns.
            this.WorkQueue.Enqueue(AlarmSummaryService.RequestClearAlarmSummariesWorkId);
        }

        public IList<AlarmSummaryViewItem> GetRecentlyBufferedAlarmSummaries()
        {
            lock (this.viewItemBufferLock)
            {
                // Collect the set of alarm summaries that are after the index
                // of the most recently scheduled alarm.
                var recent = this.viewItemBuffer.Skip(this.scheduledBufferCount).ToList();

                // We know that now that these items have been scheduled,
                // so we will update our scheduled buffer count so that we 
                // might not schedule them again
                this.scheduledBufferCount += recent.Count;

                // Example: with five buffered items and a count of 3, the last two are returned
                // and the count becomes 5. A second call with no new adds returns an empty list.
                return recent;
            }
        }

        public InitialisationResult Initialise()
        {
            return InitialisationResult.Success;
        }

        protected override void OnDisposeManagedResources()
        {
            // Base disposal runs first; then the session event handlers and the signal
            // subscription are released.
            base.OnDisposeManagedResources();
            this.UnsubscribeFromEvents();
            this.disposables.Dispose();
        }

        protected override void OnRegisterProcessors()
        {
            // Clear is registered with NoOrder, while add and lap refresh use the Default
            // processing mode; all three run NonConcurrent.
            this.WorkQueue.AddTaskPoolProcessor(
                AlarmSummaryService.RequestClearAlarmSummariesWorkId,
                _ => this.ProcessClearAlarmSummaries(),
                processingMode: ProcessingMode.NoOrder,
                mode: ConcurrencyMode.NonConcurrent);

            this.WorkQueue.AddTaskPoolProcessor<AlarmSummaryViewItem>(
                AlarmSummaryService.RequestAddSummaryWorkId,
                (_, item) => this.ProcessAddSummary(item),
                processingMode: ProcessingMode.Default,
                mode: ConcurrencyMode.NonConcurrent);

            this.WorkQueue.AddTaskPoolProcessor<ICompositeSessionController>(
                AlarmSummaryService.RequestUpdateCompositeSessionLapNamesWorkId,
                (_, compositeSessionController) => this.ProcessUpdateCompositeSessionLapNames(compositeSessionController),
                processingMode: ProcessingMode.Default,
                mode: ConcurrencyMode.NonConcurrent);
        }

        /// <summary>
        /// Runs for each AlarmTriggered signal. If the container or composite session named in the
        /// data is not found among the loaded ones, an error is logged and no item is made.
        /// </summary>
        private void HandleAlarmTriggered(AlarmTriggered signal)
        {
            AlarmTriggeredData messageData = signal.Data;

            ICompositeSessionContainerController compositeSessionContainerController = this.sessionService.CompositeSessionContainerControllers
                .FirstOrDefault(x => x.InstanceIdentifier == messageData.CompositeSessionContainerIdentifier);
            if (compositeSessionContainerController == null)
            {
                this.logger.Error($"Unable to match triggered alarm with existing set: {messageData.CompositeSessionContainerIdentifier} in {nameof(AlarmSummaryService)}.{nameof(this.HandleAlarmTriggered)}");
                return;
            }

            ICompositeSessionController compositeSessionController = compositeSessionContainerController.CompositeSessions
                .FirstOrDefault(x => x.InstanceIdentifier == messageData.CompositeSessionIdentifier);
            if (compositeSessionController == null)
            {
                this.logger.Error($"Unable to match triggered alarm with existing session in {compositeSessionContainerController.DisplayName}: {messageData.CompositeSessionIdentifier} in {nameof(AlarmSummaryService)}.{nameof(this.HandleAlarmTriggered)}");
                return;
            }

            var viewItem = new AlarmSummaryViewItem(messageData, compositeSessionContainerController.DisplayName, compositeSessionController.Identifier);
            // The lap name is set before queueing, from the composite session's lap at the alarm
            // time. Later fastest-lap changes are applied by
            // ProcessUpdateCompositeSessionLapNames.
            SetLapForViewItem(viewItem, compositeSessionController);
            // The item joins the buffer only when the add processor runs, and that processor then
            // raises AlarmSummaryAdded.
            this.WorkQueue.Enqueue(AlarmSummaryService.RequestAddSummaryWorkId, viewItem);
        }

        private void HandleCompositeSessionControllerNewFastestLap(object sender, NewFastestLapEventArgs e)
        {
            // Only senders that are composite session controllers are handled. The controller
            // itself is queued so the processor can match buffered items by its
            // InstanceIdentifier.
            if (sender is ICompositeSessionController compositeSessionController)
            {
                this.WorkQueue.Enqueue(AlarmSummaryService.RequestUpdateCompositeSessionLapNamesWorkId, compositeSessionController);
            }
        }

        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs args)
        {
            // Handlers are attached per loaded composite session and removed on unloading, so lap
            // refreshes come only from sessions that are currently loaded.
            args.CompositeSessionController.NewFastestLap += this.HandleCompositeSessionControllerNewFastestLap;
        }

        private void HandleSessionServiceCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs args)
        {
            args.CompositeSessionController.NewFastestLap -= this.HandleCompositeSessionControllerNewFastestLap;
        }

        private void ProcessAddSummary(AlarmSummaryViewItem item)
        {
            lock (this.viewItemBufferLock)
            {
                // Contains uses the item's equality, so an item equal to one already buffered is
                // dropped and no event is raised for it.
                if (this.viewItemBuffer.Contains(item))
                {
                    return;
                }

                this.viewItemBuffer.Add(item);
            }

            // Raised after the lock is released, so handlers do not run while the buffer lock is
            // held.
            this.AlarmSummaryAdded?.Invoke(this, new AlarmSummaryAddedEventArgs(item));
        }

        private void ProcessClearAlarmSummaries()
        {
            lock (this.viewItemBufferLock)
            {
                this.viewItemBuffer.Clear();
                // Resetting the count with the buffer keeps the Skip in
                // GetRecentlyBufferedAlarmSummaries aligned, so items added after a clear are
                // handed out from index zero again.
                this.scheduledBufferCount = 0;
            }
        }

        /// <summary>
        /// Lap names depend on whether a lap is the fastest, so a new fastest lap makes every
        /// buffered item of that composite session recompute its name against the current laps.
        /// </summary>
        private void ProcessUpdateCompositeSessionLapNames(ICompositeSessionController compositeSessionController)
        {
            lock (this.viewItemBufferLock)
            {
                IList<AlarmSummaryViewItem> viewItems = this.viewItemBuffer
                    .Where(x => x.CompositeSessionInstanceIdentifier.Equals(compositeSessionController.InstanceIdentifier))
                    .ToList();

                foreach (AlarmSummaryViewItem viewItem in viewItems)
                {
                    SetLapForViewItem(viewItem, compositeSessionController);
                }
            }
        }

        private static void SetLapForViewItem(AlarmSummaryViewItem viewItem, ICompositeSessionController compositeSessionController)
        {
            ILap lap = compositeSessionController.GetLapUnderPoint(viewItem.TimeNS);
            // A timestamp with no lap under it gets an empty name. Otherwise the name is built
            // with the lap's IsFastest flag, which is why a new fastest lap triggers a refresh.
            viewItem.Lap = lap == null ? string.Empty : lap.GetLapName(lap.IsFastest);
        }

        private void SubscribeToEvents()
        {
            this.sessionService.CompositeSessionLoaded += this.HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionUnloading += this.HandleSessionServiceCompositeSessionUnloading;
        }

        private void SubscribeToSignals()
        {
            // Kept in a CompositeDisposable so that disposing the service ends the signal-bus
            // subscription.
            this.disposables = new CompositeDisposable
            {
                this.signalBus.Subscribe<AlarmTriggered>(this.HandleAlarmTriggered)
            };
        }

        private void UnsubscribeFromEvents()
        {
            this.sessionService.CompositeSessionLoaded -= this.HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionUnloading -= this.HandleSessionServiceCompositeSessionUnloading;
        }
    }
}
