using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// <see cref="IWorkQueue"/>: items are kept in the order they are queued and run when the queue is
    /// processed, on the processing thread, the UI dispatcher or the thread pool as their processor says. An
    /// exclusive processor's items run one at a time; a Latest processor runs only its newest item; a throttled
    /// item waits until its throttler lets it proceed. Once cancelled the queue drops what it holds and takes no more.
    /// </summary>
    public sealed class WorkQueue : IWorkQueue
    {
        private readonly Func<IScheduler> dispatcher;
        /// <summary>
        /// Keyed by processor id. Adding under an existing id replaces the processor, and items
        /// already queued still refer to the old one.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Processor> processors = new ConcurrentDictionary<Guid, Processor>();
        private readonly ConcurrentQueue<WorkItem> items = new ConcurrentQueue<WorkItem>();
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        /// <summary>
        /// Items handed to a scheduler and not yet finished; Cancel(true) waits for this to reach
        /// zero.
        /// </summary>
        private int inFlight;
        /// <summary>
        /// Volatile because queueing, processing and scheduled items read it on different threads
        /// without a lock.
        /// </summary>
        private volatile bool cancelled;

        /// <param name="dispatcher">Gives the UI dispatcher's scheduler, asked for when a dispatcher processor is added.</param>
        public WorkQueue(Func<IScheduler> dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Counts only items waiting in the queue, not those running or handed to a scheduler.
        /// </summary>
        public long PendingWorkCount => items.Count;

        public void AddProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive, IWorkThrottler throttler = null)
        {
            // With no scheduler, items run on the thread that calls Process, unless processingMode
            // is TaskPool.
            Add(processorId, null, throttler, completed, processingMode, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c), () => handler(c)));
        }

        public void AddProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            // Arguments travel in an object array and are cast back when the item runs. An item
            // queued with fewer arguments, or with other types, throws then rather than when it is
            // queued.
            Add(processorId, null, null, completed, processingMode, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T)a[0]), () => handler(c, (T)a[0])));
        }

        public void AddProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, null, null, completed, processingMode, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T1)a[0], (T2)a[1]), () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler = null,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, ProcessingMode processingMode = ProcessingMode.Normal,
            ConcurrencyMode mode = ConcurrencyMode.Exclusive, Action endProcessingAction = null)
        {
            Add(processorId, TaskPoolScheduler.Default, throttler, endProcessingAction, processingMode, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c), () => handler(c)));
        }

        public void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Func<IProcessorContext, ProcessorFilterResult> filter)
        {
            AddTaskPoolProcessor(processorId, handler, null, filter);
        }

        public void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Action postExecute)
        {
            // postExecute is passed by name because it is the last parameter, after the filter,
            // the modes and the throttler.
            AddTaskPoolProcessor(processorId, handler, null, null, endProcessingAction: postExecute);
        }

        public void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Func<IProcessorContext, ProcessorFilterResult> filter,
            Action postExecute)
        {
            AddTaskPoolProcessor(processorId, handler, null, filter, endProcessingAction: postExecute);
        }

        public void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, ProcessingMode processingMode,
            ConcurrencyMode concurrencyMode)
        {
            // Passes no filter and no completion action; the throttler argument is not part of the
            // call that this resolves to.
            AddTaskPoolProcessor(processorId, handler, null, null, processingMode, concurrencyMode);
        }

        public void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter, Action postExecute)
        {
            Add(processorId, TaskPoolScheduler.Default, throttler, postExecute, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T)a[0]), () => handler(c, (T)a[0])));
        }

        public void AddTaskPoolProcessor<T1, T2, T3>(Guid processorId, Action<IProcessorContext, T1, T2, T3> handler,
            ConcurrencyMode concurrencyMode, ProcessingMode processingMode)
        {
            Add(processorId, TaskPoolScheduler.Default, null, null, processingMode, concurrencyMode,
                (c, a) => Run(ProcessorFilterResult.Process, () => handler(c, (T1)a[0], (T2)a[1], (T3)a[2])));
        }

        public void AddTaskPoolProcessor<T1, T2, T3, T4>(Guid processorId, Action<IProcessorContext, T1, T2, T3, T4> handler)
        {
            Add(processorId, TaskPoolScheduler.Default, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(ProcessorFilterResult.Process, () => handler(c, (T1)a[0], (T2)a[1], (T3)a[2], (T4)a[3])));
        }

        public void AddProcessor(Guid processorId, Action<IProcessorContext> handler, ConcurrencyMode concurrencyMode,
            ProcessingMode processingMode)
        {
            AddProcessor(processorId, handler, null, null, processingMode, concurrencyMode);
        }

        /// <summary>
        /// After an item runs, the processor stays busy, and its later items wait, until
        /// LongRunningWorkCompleted is called with its id.
        /// </summary>
        public void AddLongRunningProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
        {
            Add(processorId, TaskPoolScheduler.Default, null, null, processingMode, concurrencyMode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c), () => handler(c)), true);
        }

        public void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler,
            ConcurrencyMode concurrencyMode)
        {
            // The dispatcher's scheduler is fetched once, at registration, not for each item.
            Add(processorId, dispatcher(), throttler, null, ProcessingMode.Normal, concurrencyMode,
                (c, a) => Run(ProcessorFilterResult.Process, () => handler(c)));
        }

        public void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, TaskPoolScheduler.Default, null, completed, processingMode, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T)a[0]), () => handler(c, (T)a[0])));
        }

        public void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler)
        {
            Add(processorId, TaskPoolScheduler.Default, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(ProcessorFilterResult.Process, () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter)
        {
            Add(processorId, TaskPoolScheduler.Default, throttler, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T)a[0]), () => handler(c, (T)a[0])));
        }

        public void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter)
        {
            Add(processorId, TaskPoolScheduler.Default, throttler, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T1)a[0], (T2)a[1]), () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal)
        {
            Add(processorId, TaskPoolScheduler.Default, null, completed, processingMode, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T1)a[0], (T2)a[1]), () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void AddTaskPoolProcessor<T1, T2, T3>(Guid processorId, Action<IProcessorContext, T1, T2, T3> handler,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null)
        {
            Add(processorId, TaskPoolScheduler.Default, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T1)a[0], (T2)a[1], (T3)a[2]),
                    () => handler(c, (T1)a[0], (T2)a[1], (T3)a[2])));
        }

        public void AddLongRunningProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal)
        {
            Add(processorId, TaskPoolScheduler.Default, null, completed, processingMode, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c), () => handler(c)), true);
        }

        public void AddLongRunningProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter)
        {
            Add(processorId, TaskPoolScheduler.Default, throttler, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T)a[0]), () => handler(c, (T)a[0])), true);
        }

        public void LongRunningWorkCompleted(Guid processorId)
        {
            // An unknown id is ignored.
            if (processors.TryGetValue(processorId, out var processor))
            {
                processor.LongRunningWorkCompleted();
            }
        }

        public void AddDispatcherProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null)
        {
            Add(processorId, dispatcher(), null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T)a[0]), () => handler(c, (T)a[0])));
        }

        public void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler)
        {
            Add(processorId, dispatcher(), throttler, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(ProcessorFilterResult.Process, () => handler(c)));
        }

        public void AddDispatcherProcessor<T1, T2, T3, T4, T5>(Guid processorId, Action<IProcessorContext, T1, T2, T3, T4, T5> handler)
        {
            Add(processorId, dispatcher(), null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(ProcessorFilterResult.Process, () => handler(c, (T1)a[0], (T2)a[1], (T3)a[2], (T4)a[3], (T5)a[4])));
        }

        public void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, dispatcher(), null, completed, ProcessingMode.Normal, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c), () => handler(c)));
        }

        public void AddDispatcherProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action completed = null, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, dispatcher(), null, completed, ProcessingMode.Normal, mode,
                (c, a) => Run(filter == null ? ProcessorFilterResult.Process : filter(c, (T1)a[0], (T2)a[1]), () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void Enqueue(Guid processorId)
        {
            // Throws if no processor has this id, unless the queue has been cancelled.
            EnqueueItem(processorId, Array.Empty<object>());
        }

        public void Enqueue<T>(Guid processorId, T argument)
        {
            EnqueueItem(processorId, new object[] { argument });
        }

        public void Enqueue<T1, T2>(Guid processorId, T1 argument1, T2 argument2)
        {
            EnqueueItem(processorId, new object[] { argument1, argument2 });
        }

        public void Enqueue<T1, T2, T3>(Guid processorId, T1 argument1, T2 argument2, T3 argument3)
        {
            EnqueueItem(processorId, new object[] { argument1, argument2, argument3 });
        }

        public void Enqueue<T1, T2, T3, T4>(Guid processorId, T1 argument1, T2 argument2, T3 argument3, T4 argument4)
        {
            EnqueueItem(processorId, new object[] { argument1, argument2, argument3, argument4 });
        }

        public void Enqueue<T1, T2, T3, T4, T5>(Guid processorId, T1 argument1, T2 argument2, T3 argument3, T4 argument4, T5 argument5)
        {
            EnqueueItem(processorId, new object[] { argument1, argument2, argument3, argument4, argument5 });
        }

        public void Process()
        {
            var taken = new List<WorkItem>();
            // The count is read first, so items put back during this pass (throttled, busy or
            // requeued) wait for the next pass instead of looping forever.
            var count = items.Count;
            // Stops taking items once cancelled. Those already taken are still handled below.
            for (var i = 0; i < count && !cancelled && items.TryDequeue(out var item); i++)
            {
                taken.Add(item);
            }

            // A Latest processor, and one that cancels or interrupts the previous items, runs only its newest item of
            // this pass.
            var latest = taken.Where(w => RunsNewestOnly(w.Processor))
                .GroupBy(w => w.Processor)
                .ToDictionary(g => g.Key, g => g.Last());
            foreach (var item in taken)
            {
                // Older items of a newest-only processor are dropped, not put back. The newest is
                // picked before the throttle check, so the older ones are dropped even when the
                // newest must wait.
                if (RunsNewestOnly(item.Processor) && !ReferenceEquals(latest[item.Processor], item))
                {
                    continue;
                }

                if (item.Processor.Throttler != null && !item.Processor.Throttler.CanWorkProceed)
                {
                    // Waits for a later pass.
                    items.Enqueue(item);
                    continue;
                }

                if (item.Generation != item.Processor.Generation)
                {
                    // Queued before its processor cleared its pending items.
                    continue;
                }

                if (item.Processor.IsBusy)
                {
                    // A non-blocking processor drops what comes while it is busy; the others wait for a later pass.
                    if (item.Processor.ProcessingMode != ProcessingMode.NonBlocking)
                    {
                        items.Enqueue(item);
                    }

                    continue;
                }

                // Items of one processor dispatched in the same pass may run at once on a
                // scheduler. Exclusive and CancelPrevious serialise them by locking the processor
                // in Execute.
                Dispatch(item);
            }
        }

        /// <summary>
        /// Drops the queued items and refuses new ones; with wait, returns once the items already handed to
        /// another thread have finished (or five seconds have passed).
        /// </summary>
        public void Cancel(bool wait)
        {
            // The flag is set first, so queueing and processing stop adding before the queue is
            // emptied.
            cancelled = true;
            // Every processor context carries this token, so running handlers can observe the
            // cancellation.
            cancellation.Cancel();
            // Dropped items never run, and no completion action is called for them.
            while (items.TryDequeue(out _))
            {
            }

            if (wait)
            {
                // Items handed to another thread and not yet started see the flag and do nothing.
                SpinWait.SpinUntil(() => Volatile.Read(ref inFlight) == 0, TimeSpan.FromSeconds(5));
            }
        }

        private static bool RunsNewestOnly(Processor processor)
        {
            return processor.ProcessingMode == ProcessingMode.Latest
                || processor.ConcurrencyMode == ConcurrencyMode.CancelPrevious
                || processor.ConcurrencyMode == ConcurrencyMode.UpdateAndInterruptUpdate;
        }

        /// <summary>
        /// The filter result is computed before this call. The handler runs only for Process, and
        /// the result is returned unchanged for Execute to act on.
        /// </summary>
        private static ProcessorFilterResult Run(ProcessorFilterResult filterResult, Action handler)
        {
            if (filterResult == ProcessorFilterResult.Process)
            {
                handler();
            }

            return filterResult;
        }

        private void Add(Guid processorId, IScheduler scheduler, IWorkThrottler throttler, Action completed,
            ProcessingMode processingMode, ConcurrencyMode concurrencyMode, Func<IProcessorContext, object[], ProcessorFilterResult> handle,
            bool isLongRunning = false)
        {
            // TaskPool mode overrides the scheduler passed in, including the dispatcher's.
            if (processingMode == ProcessingMode.TaskPool)
            {
                scheduler = TaskPoolScheduler.Default;
            }

            processors[processorId] = new Processor(scheduler, throttler, completed, processingMode, concurrencyMode, handle, isLongRunning,
                cancellation.Token);
        }

        private void EnqueueItem(Guid processorId, object[] arguments)
        {
            // After Cancel, items are dropped silently, even for an unknown id.
            if (cancelled)
            {
                return;
            }

            if (!processors.TryGetValue(processorId, out var processor))
            {
                // Processors must be registered before their items are queued.
                throw new InvalidOperationException($"No processor is registered under {processorId}.");
            }

            // The generation is captured now, so a later ClearPending makes this item stale.
            var item = new WorkItem(processor, arguments, processor.Generation);
            // These items skip the newest-only, throttle, generation and busy checks. With no
            // scheduler they run on the caller's thread.
            if (processor.ProcessingMode == ProcessingMode.Immediately)
            {
                // Handed over at once rather than on the next processing.
                Dispatch(item);
                return;
            }

            items.Enqueue(item);
        }

        private void Dispatch(WorkItem item)
        {
            // Taken before the item runs, so that a later pass sees the processor busy at once.
            item.Processor.BeginItem();
            // With no scheduler the item runs inline on the calling thread and is not counted in
            // inFlight.
            if (item.Processor.Scheduler == null)
            {
                Execute(item);
                return;
            }

            // Counted before scheduling, so Cancel(true) cannot see zero while this item waits to
            // start.
            Interlocked.Increment(ref inFlight);
            item.Processor.Scheduler.Schedule(() =>
            {
                try
                {
                    if (!cancelled)
                    {
                        Execute(item);
                    }
                    else
                    {
                        // Releases the busy state taken by BeginItem. Passing false also clears
                        // the long-running flag.
                        item.Processor.EndItem(false);
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref inFlight);
                }
            });
        }

        private void Execute(WorkItem item)
        {
            var processor = item.Processor;
            // Discard is the default, so a filter or handler that throws ends the item as not
            // processed and frees a long-running processor. The exception still propagates.
            var result = ProcessorFilterResult.Discard;
            try
            {
                if (processor.ConcurrencyMode == ConcurrencyMode.Exclusive || processor.ConcurrencyMode == ConcurrencyMode.CancelPrevious)
                {
                    // Locking on the processor serialises its items across threads. The filter
                    // runs inside the lock as well.
                    lock (processor)
                    {
                        result = processor.Handle(processor, item.Arguments);
                    }
                }
                else
                {
                    // Items of the same processor may run at the same time here.
                    result = processor.Handle(processor, item.Arguments);
                }
            }
            finally
            {
                // A long-running item that ran stays busy until LongRunningWorkCompleted.
                processor.EndItem(result == ProcessorFilterResult.Process);
            }

            switch (result)
            {
                case ProcessorFilterResult.Process:
                    // Runs after EndItem, outside the lock, on the item's own thread.
                    processor.Completed?.Invoke();
                    break;
                case ProcessorFilterResult.Requeue:
                case ProcessorFilterResult.FramePending:
                    if (!cancelled)
                    {
                        // Put back at the end, behind items queued meanwhile, with its original
                        // generation; it waits at least until the next pass.
                        items.Enqueue(item);
                    }

                    break;
                case ProcessorFilterResult.ClearPending:
                    // Raising the generation also catches items of this processor already taken by
                    // the current pass, which the dequeue loop in ClearPending cannot reach.
                    ClearPending(processor);
                    break;
            }
        }

        private void ClearPending(Processor processor)
        {
            processor.ClearPending();
            var count = items.Count;
            // One full rotation: other processors' items go back in their order, behind anything
            // queued meanwhile.
            for (var i = 0; i < count && items.TryDequeue(out var queued); i++)
            {
                if (!ReferenceEquals(queued.Processor, processor))
                {
                    items.Enqueue(queued);
                }
            }
        }

        /// <summary>
        /// The processor is its own IProcessorContext, so filters and handlers receive it directly,
        /// and it is also the lock object.
        /// </summary>
        private sealed class Processor : IProcessorContext
        {
            /// <summary>
            /// Items begun and not yet ended, across all threads.
            /// </summary>
            private int running;
            /// <summary>
            /// Set to 1 from the start of a long-running item until its work is reported complete
            /// or the item did not run.
            /// </summary>
            private int longRunningBusy;

            public Processor(IScheduler scheduler, IWorkThrottler throttler, Action completed, ProcessingMode processingMode,
                ConcurrencyMode concurrencyMode, Func<IProcessorContext, object[], ProcessorFilterResult> handle, bool isLongRunning,
                CancellationToken token)
            {
                Scheduler = scheduler;
                Throttler = throttler;
                Completed = completed;
                ProcessingMode = processingMode;
                ConcurrencyMode = concurrencyMode;
                Handle = handle;
                IsLongRunning = isLongRunning;
                Token = token;
            }

            public CancellationToken Token { get; }

            public bool IsLongRunning { get; }

            /// <summary>
            /// A long-running processor is busy from the start of an item until its work is reported completed; a
            /// non-blocking one while an item runs.
            /// </summary>
            public bool IsBusy => (IsLongRunning && Volatile.Read(ref longRunningBusy) != 0)
                || (ProcessingMode == ProcessingMode.NonBlocking && Volatile.Read(ref running) != 0);

            public void BeginItem()
            {
                Interlocked.Increment(ref running);
                if (IsLongRunning)
                {
                    // A flag, not a count, so overlapping items share a single completion report.
                    Interlocked.Exchange(ref longRunningBusy, 1);
                }
            }

            /// <summary>
            /// processed true keeps a long-running processor busy. False (filtered, requeued,
            /// failed or cancelled) releases it at once.
            /// </summary>
            public void EndItem(bool processed)
            {
                Interlocked.Decrement(ref running);
                if (IsLongRunning && !processed)
                {
                    Interlocked.Exchange(ref longRunningBusy, 0);
                }
            }

            private int generation;

            /// <summary>
            /// Counts the clearings of the processor's pending items; an item queued in an earlier generation is dropped.
            /// </summary>
            public int Generation => Volatile.Read(ref generation);

            public void ClearPending()
            {
                Interlocked.Increment(ref generation);
            }

            public void LongRunningWorkCompleted()
            {
                // Only clears the flag, so calling it early or when not busy has no further
                // effect.
                Interlocked.Exchange(ref longRunningBusy, 0);
            }

            public IScheduler Scheduler { get; }

            public IWorkThrottler Throttler { get; }

            public Action Completed { get; }

            public ProcessingMode ProcessingMode { get; }

            public ConcurrencyMode ConcurrencyMode { get; }

            public Func<IProcessorContext, object[], ProcessorFilterResult> Handle { get; }
        }

        /// <summary>
        /// One queued call. The same instance may be put back, keeping its arguments and
        /// generation.
        /// </summary>
        private sealed class WorkItem
        {
            public WorkItem(Processor processor, object[] arguments, int generation)
            {
                Processor = processor;
                Arguments = arguments;
                Generation = generation;
            }

            /// <summary>
            /// The processor's generation when the item was queued.
            /// </summary>
            public int Generation { get; }

            public Processor Processor { get; }

            public object[] Arguments { get; }
        }
    }
}
