using System;

namespace ZenteRix.Api.Timers
{
    /// <summary>
    /// A timer that raises <see cref="Elapsed"/> once an interval while it is enabled.
    /// </summary>
    public interface ITimer : IDisposable
    {
        event EventHandler<TimerEventArgs> Elapsed;

        bool Enabled { get; set; }

        /// <summary>
        /// Nanoseconds between two <see cref="Elapsed"/>; a new interval applies from now on.
        /// </summary>
        long Interval { get; set; }
    }
}
