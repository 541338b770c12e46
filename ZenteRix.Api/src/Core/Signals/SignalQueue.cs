using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// A thread-safe first-in first-out queue of signals.
    /// </summary>
    public sealed class SignalQueue : ISignalQueue
    {
        private readonly ConcurrentQueue<ISignal> signals = new ConcurrentQueue<ISignal>();

        public void Enqueue(ISignal signal)
        {
            signals.Enqueue(signal);
        }

        public int Dequeue(ISignal[] buffer, int maximumCount)
        {
            var count = 0;
            while (count < maximumCount && count < buffer.Length && signals.TryDequeue(out var signal))
            {
                buffer[count++] = signal;
            }

            return count;
        }

        /// <summary>
        /// The signals queued so far, in order, taken off the queue.
        /// </summary>
        public IReadOnlyList<ISignal> DequeueAllNew()
        {
            var taken = new List<ISignal>();
            while (signals.TryDequeue(out var signal))
            {
                taken.Add(signal);
            }

            return taken;
        }
    }
}
