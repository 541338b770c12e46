using System;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Work items queued by processor id and run by their processors when the queue is processed. A filter
    /// (optional) may discard an item before it runs; the completed action (optional) runs after each processed item.
    /// </summary>
    public interface IWorkQueue
    {
        void AddProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive, IWorkThrottler throttler = null);

        void AddProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive);

        void AddProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive);

        /// <summary>
        /// A processor whose handler runs on the thread pool; with a throttler an item waits in the queue until the
        /// throttler lets work proceed.
        /// </summary>
        void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler = null,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, ProcessingMode processingMode = ProcessingMode.Normal,
            ConcurrencyMode mode = ConcurrencyMode.Exclusive, Action endProcessingAction = null);

        /// <summary>
        /// A thread-pool processor whose filter may discard an item before it runs.
        /// </summary>
        void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Func<IProcessorContext, ProcessorFilterResult> filter);

        /// <summary>
        /// A task-pool processor whose post-execute action runs after each item it processed.
        /// </summary>
        void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Action postExecute);

        void AddTaskPoolProcessor(Guid processorId, Action<IProcessorContext> handler, Func<IProcessorContext, ProcessorFilterResult> filter,
            Action postExecute);

        void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, ProcessingMode processingMode,
            ConcurrencyMode concurrencyMode);

        void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter, Action postExecute);

        void AddTaskPoolProcessor<T1, T2, T3>(Guid processorId, Action<IProcessorContext, T1, T2, T3> handler, ConcurrencyMode concurrencyMode,
            ProcessingMode processingMode);

        void AddTaskPoolProcessor<T1, T2, T3, T4>(Guid processorId, Action<IProcessorContext, T1, T2, T3, T4> handler);

        void AddProcessor(Guid processorId, Action<IProcessorContext> handler, ConcurrencyMode concurrencyMode, ProcessingMode processingMode);

        void AddLongRunningProcessor(Guid processorId, Action<IProcessorContext> handler, Func<IProcessorContext, ProcessorFilterResult> filter,
            ProcessingMode processingMode, ConcurrencyMode concurrencyMode);

        void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler, ConcurrencyMode concurrencyMode);

        void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal, ConcurrencyMode mode = ConcurrencyMode.Exclusive);

        void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler);

        /// <summary>
        /// A thread-pool processor whose items wait for the throttler, and whose filter may discard or hold an item.
        /// </summary>
        void AddTaskPoolProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter);

        void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter);

        void AddTaskPoolProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal);

        void AddTaskPoolProcessor<T1, T2, T3>(Guid processorId, Action<IProcessorContext, T1, T2, T3> handler,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null);

        /// <summary>
        /// A thread-pool processor whose work goes on after its handler returns: once an item has run, the processor's
        /// next items wait (or, NonBlocking, are dropped) until <see cref="LongRunningWorkCompleted"/> is called.
        /// </summary>
        void AddLongRunningProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null,
            ProcessingMode processingMode = ProcessingMode.Normal);

        void AddLongRunningProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler, IWorkThrottler throttler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter);

        /// <summary>
        /// The long-running work of the processor's last item is done: its next item may run.
        /// </summary>
        void LongRunningWorkCompleted(Guid processorId);

        /// <summary>
        /// A processor whose handler runs on the UI dispatcher.
        /// </summary>
        void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null, Action completed = null, ConcurrencyMode mode = ConcurrencyMode.Exclusive);

        /// <summary>
        /// A dispatcher processor whose items wait for the throttler.
        /// </summary>
        void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler, IWorkThrottler throttler);

        void AddDispatcherProcessor<T1, T2, T3, T4, T5>(Guid processorId, Action<IProcessorContext, T1, T2, T3, T4, T5> handler);

        void AddDispatcherProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null);

        void AddDispatcherProcessor<T1, T2>(Guid processorId, Action<IProcessorContext, T1, T2> handler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action completed = null, ConcurrencyMode mode = ConcurrencyMode.Exclusive);

        void Enqueue(Guid processorId);

        void Enqueue<T>(Guid processorId, T argument);

        void Enqueue<T1, T2>(Guid processorId, T1 argument1, T2 argument2);

        void Enqueue<T1, T2, T3>(Guid processorId, T1 argument1, T2 argument2, T3 argument3);

        void Enqueue<T1, T2, T3, T4>(Guid processorId, T1 argument1, T2 argument2, T3 argument3, T4 argument4);

        void Enqueue<T1, T2, T3, T4, T5>(Guid processorId, T1 argument1, T2 argument2, T3 argument3, T4 argument4, T5 argument5);

        /// <summary>
        /// Runs the items queued so far.
        /// </summary>
        void Process();
    }
}
