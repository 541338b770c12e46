using System;
using System.Threading;

namespace ZenteRix.Api.Timers
{
    /// <summary>
    /// <see cref="ITimer"/> over a thread-pool timer: enabling starts it (first tick after one interval),
    /// disabling stops it.
    /// </summary>
    internal sealed class Timer : ITimer
    {
        private TimeSpan interval;
        private readonly System.Threading.Timer timer;
        private bool enabled;

        public Timer(TimeSpan interval, bool enabled)
        {
            this.interval = interval;
            // Elapsed is raised on a thread-pool thread, so handlers must marshal to the UI
            // themselves.
            timer = new System.Threading.Timer(_ => Elapsed?.Invoke(this, new TimerEventArgs(DateTime.Now)));
            Enabled = enabled;
        }

        public event EventHandler<TimerEventArgs> Elapsed;

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                // Infinite for both the due time and the period stops the timer without disposing
                // it.
                timer.Change(value ? interval : Timeout.InfiniteTimeSpan, value ? interval : Timeout.InfiniteTimeSpan);
            }
        }

        public long Interval
        {
            // Reported in nanoseconds, since a TimeSpan tick is 100 ns. For example, 1 ms (10,000
            // ticks) reads as 1,000,000.
            get => interval.Ticks * 100;
            set
            {
                // Integer division truncates. For example, 250 ns gives 2 ticks and reads back as
                // 200, and values below 100 give zero.
                interval = TimeSpan.FromTicks(value / 100);
                // Reapplying Enabled restarts the countdown with the new interval when the timer
                // is enabled, and keeps it stopped otherwise.
                Enabled = enabled;
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
