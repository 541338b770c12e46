using System;

namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// First-in first-out store whose items go to one consumer. ItemReady is raised for each item as
    /// it leaves the buffer for the consumer.
    /// </summary>
    public interface IBuffer<T>
    {
        event EventHandler<T> ItemReady;

        bool IsEmpty { get; }

        long Count { get; }

        void Write(T item);

        void SetConsumer(IBufferConsumer<T> consumer);
    }
}
