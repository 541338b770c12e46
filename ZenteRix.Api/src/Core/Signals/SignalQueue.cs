using System;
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
        private readonly ConcurrentDictionary<Guid, Action<ISignal>> processors = new ConcurrentDictionary<Guid, Action<ISignal>>();

        /// <summary>
        /// The handler that <see cref="ProcessSignals"/> hands the signals with the id to.
        /// </summary>
        public void AddSignalProcessor<TSignal>(Guid signalId, Action<TSignal> handler)
            where TSignal : ISignal
        {
            processors[signalId] = signal => handler((TSignal)signal);
        }

        /// <summary>
        /// Hands each queued signal, in the order queued, to the handler added for its id (a signal with none is
        /// dropped).
        /// </summary>
        public void ProcessSignals()
        {
            foreach (var signal in DequeueAllNew())
            {
                if (processors.TryGetValue(signal.SignalId, out var handler))
                {
                    handler(signal);
                }
            }
        }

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
