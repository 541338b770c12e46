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
        private readonly ConcurrentDictionary<Guid, Processor> processors = new ConcurrentDictionary<Guid, Processor>();
        private readonly ConcurrentQueue<WorkItem> items = new ConcurrentQueue<WorkItem>();
        private int inFlight;
        private volatile bool cancelled;

        /// <param name="dispatcher">Gives the UI dispatcher's scheduler, asked for when a dispatcher processor is added.</param>
        public WorkQueue(Func<IScheduler> dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public long PendingWorkCount => items.Count;

        public void AddProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, null, null, completed, processingMode, mode,
                (c, a) => Run(filter == null || filter(c) == ProcessorFilterResult.Process, () => handler(c)));
        }

        public void AddProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, null, null, completed, processingMode, mode,
                (c, a) => Run(filter == null || filter(c, (T)a[0]) == ProcessorFilterResult.Process, () => handler(c, (T)a[0])));
        }

        public void AddProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, null, null, completed, processingMode, mode,
                (c, a) => Run(filter == null || filter(c, (T1)a[0], (T2)a[1]) == ProcessorFilterResult.Process, () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler = null,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, ProcessingMode processingMode = ProcessingMode.Normal,
            ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, TaskPoolScheduler.Default, throttler, null, processingMode, mode,
                (c, a) => Run(filter == null || filter(c) == ProcessorFilterResult.Process, () => handler(c)));
        }

        public void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Func<IProcessorContext, ProcessorFilterResult> filter)
        {
            AddTaskPoolProcessor(processorId, handler, null, filter);
        }

        public void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, TaskPoolScheduler.Default, null, completed, processingMode, mode,
                (c, a) => Run(filter == null || filter(c, (T)a[0]) == ProcessorFilterResult.Process, () => handler(c, (T)a[0])));
        }

        public void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler)
        {
            Add(processorId, TaskPoolScheduler.Default, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(true, () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void AddDispatcherProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null)
        {
            Add(processorId, dispatcher(), null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive,
                (c, a) => Run(filter == null || filter(c, (T)a[0]) == ProcessorFilterResult.Process, () => handler(c, (T)a[0])));
        }

        public void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, dispatcher(), null, completed, ProcessingMode.Normal, mode,
                (c, a) => Run(filter == null || filter(c) == ProcessorFilterResult.Process, () => handler(c)));
        }

        public void AddDispatcherProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action completed = null, ConcurrencyMode mode = ConcurrencyMode.Exclusive)
        {
            Add(processorId, dispatcher(), null, completed, ProcessingMode.Normal, mode,
                (c, a) => Run(filter == null || filter(c, (T1)a[0], (T2)a[1]) == ProcessorFilterResult.Process, () => handler(c, (T1)a[0], (T2)a[1])));
        }

        public void Enqueue(Guid processorId)
        {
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

        public void Process()
        {
            var taken = new List<WorkItem>();
            var count = items.Count;
            for (var i = 0; i < count && !cancelled && items.TryDequeue(out var item); i++)
            {
                taken.Add(item);
            }

            // A Latest processor runs only its newest item of this pass.
            var latest = taken.Where(w => w.Processor.ProcessingMode == ProcessingMode.Latest)
                .GroupBy(w => w.Processor)
                .ToDictionary(g => g.Key, g => g.Last());
            foreach (var item in taken)
            {
                if (item.Processor.ProcessingMode == ProcessingMode.Latest && !ReferenceEquals(latest[item.Processor], item))
                {
                    continue;
                }

                if (item.Processor.Throttler != null && !item.Processor.Throttler.CanWorkProceed)
                {
                    // Waits for a later pass.
                    items.Enqueue(item);
                    continue;
                }

                Dispatch(item);
            }
        }

        /// <summary>
        /// Drops the queued items and refuses new ones; with wait, returns once the items already handed to
        /// another thread have finished (or five seconds have passed).
        /// </summary>
        public void Cancel(bool wait)
        {
            cancelled = true;
            while (items.TryDequeue(out _))
            {
            }

            if (wait)
            {
                // Items handed to another thread and not yet started see the flag and do nothing.
                SpinWait.SpinUntil(() => Volatile.Read(ref inFlight) == 0, TimeSpan.FromSeconds(5));
            }
        }

        private static bool Run(bool accepted, Action handler)
        {
            if (accepted)
            {
                handler();
            }

            return accepted;
        }

        private void Add(Guid processorId, IScheduler scheduler, IWorkThrottler throttler, Action completed,
            ProcessingMode processingMode, ConcurrencyMode concurrencyMode, Func<IProcessorContext, object[], bool> handle)
        {
            processors[processorId] = new Processor(scheduler, throttler, completed, processingMode, concurrencyMode, handle);
        }

        private void EnqueueItem(Guid processorId, object[] arguments)
        {
            if (cancelled)
            {
                return;
            }

            if (!processors.TryGetValue(processorId, out var processor))
            {
                throw new InvalidOperationException($"No processor is registered under {processorId}.");
            }

            items.Enqueue(new WorkItem(processor, arguments));
        }

        private void Dispatch(WorkItem item)
        {
            if (item.Processor.Scheduler == null)
            {
                Execute(item);
                return;
            }

            Interlocked.Increment(ref inFlight);
            item.Processor.Scheduler.Schedule(() =>
            {
                try
                {
                    if (!cancelled)
                    {
                        Execute(item);
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref inFlight);
                }
            });
        }

        private static void Execute(WorkItem item)
        {
            var processor = item.Processor;
            bool processed;
            if (processor.ConcurrencyMode == ConcurrencyMode.Exclusive)
            {
                lock (processor)
                {
                    processed = processor.Handle(processor, item.Arguments);
                }
            }
            else
            {
                processed = processor.Handle(processor, item.Arguments);
            }

            if (processed)
            {
                processor.Completed?.Invoke();
            }
        }

        private sealed class Processor : IProcessorContext
        {
            public Processor(IScheduler scheduler, IWorkThrottler throttler, Action completed, ProcessingMode processingMode,
                ConcurrencyMode concurrencyMode, Func<IProcessorContext, object[], bool> handle)
            {
                Scheduler = scheduler;
                Throttler = throttler;
                Completed = completed;
                ProcessingMode = processingMode;
                ConcurrencyMode = concurrencyMode;
                Handle = handle;
            }

            public IScheduler Scheduler { get; }

            public IWorkThrottler Throttler { get; }

            public Action Completed { get; }

            public ProcessingMode ProcessingMode { get; }

            public ConcurrencyMode ConcurrencyMode { get; }

            public Func<IProcessorContext, object[], bool> Handle { get; }
        }

        private sealed class WorkItem
        {
            public WorkItem(Processor processor, object[] arguments)
            {
                Processor = processor;
                Arguments = arguments;
            }

            public Processor Processor { get; }

            public object[] Arguments { get; }
        }
    }
}
