using System;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Coalesces posts: the action runs at most once an interval, with the latest value posted.
    /// </summary>
    public interface IInvalidateThrottle<in T> : IDisposable
    {
        /// <summary>
        /// True while posted values are taken (not paused).
        /// </summary>
        bool CanDoWork { get; }

        void Post(T value);

        void UpdateInterval(TimeSpan interval);

        /// <summary>
        /// From now on posted values are dropped (a run already due is skipped).
        /// </summary>
        void Pause();

        /// <summary>
        /// Posted values go through again.
        /// </summary>
        void Resume();
    }
}
