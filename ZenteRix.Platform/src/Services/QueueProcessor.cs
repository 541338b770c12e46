using System;
using System.Collections.Concurrent;
using System.Threading;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Platform.Services
{
    /// <summary>
    /// <see cref="IQueueProcessor{T}"/>: a thread-safe queue; one run at a time empties it on the calling thread.
    /// </summary>
    public sealed class QueueProcessor<T> : IQueueProcessor<T>
    {
        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();
        private int running;

        public void Enqueue(T item)
        {
            queue.Enqueue(item);
        }

        public void Execute(Action<T> processor)
        {
            // CompareExchange lets only one caller drain the queue. Any other caller returns at
            // once and leaves its items to the run in progress. The outer loop checks again after
            // the flag is released, because an item enqueued after the inner loop emptied the
            // queue would otherwise wait for the next Execute.
            while (!queue.IsEmpty && Interlocked.CompareExchange(ref running, 1, 0) == 0)
            {
                try
                {
                    while (queue.TryDequeue(out var item))
                    {
                        processor(item);
                    }
                }
                finally
                {
                    // Released in finally so a processor that throws does not block all later
                    // runs. The exception propagates and the remaining items stay queued.
                    Interlocked.Exchange(ref running, 0);
                }
            }
        }
    }
}
