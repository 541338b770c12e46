using System;

namespace PRIDETIX.SqlRace.Common.Timers
{
    /// <summary>
    /// Timer with a nanosecond interval; dispose it to release the timer.
    /// </summary>
    public interface ITimer : IDisposable
    {
        /// <summary>
        /// This event is invoked when a timer elapses.
        /// </summary>
        event EventHandler<TimerEventArgs> Elapsed;

        /// <summary>
        /// Gets/sets the interval as the number of nanoseconds between timer events.
        /// </summary>
        long Interval { get; set; }

        /// <summary>
        /// Indicates whether the timer has been started and its is counting or not.
        /// This value can be toggles to start and stop the timer.
        /// </summary>
        bool Enabled { get; set; }
    }

    public interface ITimerFactory
    {
        /// <summary>
        /// The interval is in nanoseconds, so 1 ms is 1,000,000.
        /// </summary>
        ITimer Create(long intervalInNanoseconds);
    }
}
