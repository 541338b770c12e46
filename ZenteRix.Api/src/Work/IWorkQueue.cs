using System;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Work items queued by processor id and run by their processors when the queue is processed.
    /// </summary>
    public interface IWorkQueue
    {
        /// <summary>
        /// A processor for items carrying one argument. The filter (optional) may discard an item before
        /// it runs; the completed action (optional) runs after each processed item.
        /// </summary>
        void AddProcessor<T>(Guid processorId, Action<IProcessorContext, T> handler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter, Action completed,
            ProcessingMode processingMode, ConcurrencyMode concurrencyMode);

        /// <summary>
        /// A processor whose handler runs on the UI dispatcher.
        /// </summary>
        void AddDispatcherProcessor(Guid processorId, Action<IProcessorContext> handler,
            Func<IProcessorContext, ProcessorFilterResult> filter, Action completed, ConcurrencyMode concurrencyMode);

        void Enqueue(Guid processorId);

        void Enqueue<T>(Guid processorId, T argument);

        /// <summary>
        /// Runs the items queued so far.
        /// </summary>
        void Process();
    }
}
