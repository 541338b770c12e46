using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Threading;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// <see cref="IWorkQueue"/>: items are kept in the order they are queued and run when the queue is
    /// processed; a processor's items run one at a time; dispatcher processors hand their items to the UI
    /// dispatcher. Once cancelled the queue drops what it holds and takes no more.
    /// </summary>
    internal sealed class WorkQueue : IWorkQueue
    {
        private readonly Func<IScheduler> dispatcher;
        private readonly ConcurrentDictionary<Guid, Processor> processors = new ConcurrentDictionary<Guid, Processor>();
        private readonly ConcurrentQueue<WorkItem> items = new ConcurrentQueue<WorkItem>();
        private int inFlight;
        private volatile bool cancelled;

        public WorkQueue(Func<IScheduler> dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public long PendingWorkCount => items.Count;

        public void AddProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter, Action completed,
            ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
        {
            processors[processorId] = new Processor(null, completed,
                (context, argument) =>
                {
                    var value = (T)argument;
                    if (filter == null || filter(context, value) == ProcessorFilterResult.Process)
                    {
                        handler(context, value);
                        return true;
                    }

                    return false;
                });
        }

        public void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter, Action completed, ConcurrencyMode concurrencyMode)
        {
            processors[processorId] = new Processor(dispatcher(), completed,
                (context, _) =>
                {
                    if (filter == null || filter(context) == ProcessorFilterResult.Process)
                    {
                        handler(context);
                        return true;
                    }

                    return false;
                });
        }

        public void Enqueue(Guid processorId)
        {
            Enqueue<object>(processorId, null);
        }

        public void Enqueue<T>(Guid processorId, T argument)
        {
            if (cancelled)
            {
                return;
            }

            if (!processors.TryGetValue(processorId, out var processor))
            {
                throw new InvalidOperationException($"No processor is registered under {processorId}.");
            }

            items.Enqueue(new WorkItem(processor, argument));
        }

        public void Process()
        {
            var count = items.Count;
            for (var i = 0; i < count && !cancelled && items.TryDequeue(out var item); i++)
            {
                if (item.Processor.Scheduler == null)
                {
                    Run(item);
                }
                else
                {
                    Interlocked.Increment(ref inFlight);
                    item.Processor.Scheduler.Schedule(() =>
                    {
                        try
                        {
                            if (!cancelled)
                            {
                                Run(item);
                            }
                        }
                        finally
                        {
                            Interlocked.Decrement(ref inFlight);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Drops the queued items and refuses new ones; with wait, returns once the items already running
        /// have finished.
        /// </summary>
        public void Cancel(bool wait)
        {
            cancelled = true;
            while (items.TryDequeue(out _))
            {
            }

            if (!wait)
            {
                return;
            }

            // Items handed to the dispatcher and not yet started see the flag and do nothing.
            SpinWait.SpinUntil(() => Volatile.Read(ref inFlight) == 0, TimeSpan.FromSeconds(5));
        }

        private void Run(WorkItem item)
        {
            var processor = item.Processor;
            bool processed;
            lock (processor.Exclusive)
            {
                processed = processor.Handle(processor, item.Argument);
            }

            if (processed)
            {
                processor.Completed?.Invoke();
            }
        }

        private sealed class Processor : IProcessorContext
        {
            public Processor(IScheduler scheduler, Action completed, Func<IProcessorContext, object, bool> handle)
            {
                Scheduler = scheduler;
                Completed = completed;
                Handle = handle;
            }

            public IScheduler Scheduler { get; }

            public Action Completed { get; }

            public Func<IProcessorContext, object, bool> Handle { get; }

            public object Exclusive { get; } = new object();
        }

        private readonly struct WorkItem
        {
            public WorkItem(Processor processor, object argument)
            {
                Processor = processor;
                Argument = argument;
            }

            public Processor Processor { get; }

            public object Argument { get; }
        }
    }
}
