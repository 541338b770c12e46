using System;

namespace ZenteRix.Platform.Interfaces
{
    /// <summary>
    /// Items queued in order and processed one at a time, in the order they were queued.
    /// </summary>
    public interface IQueueProcessor<T>
    {
        void Enqueue(T item);

        /// <summary>
        /// Processes the queued items with the processor, one after another, unless a processing run is already going on (the
        /// items then wait for that run).
        /// </summary>
        void Execute(Action<T> processor);
    }
}
