using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api
{
    /// <summary>
    /// A thread-safe first-in first-out queue of signals.
    /// </summary>
    public interface ISignalQueue
    {
        void Enqueue(ISignal signal);

        /// <summary>
        /// Takes up to <paramref name="maximumCount"/> signals off the queue into the buffer, in order; returns how many.
        /// </summary>
        int Dequeue(ISignal[] buffer, int maximumCount);
    }
}
