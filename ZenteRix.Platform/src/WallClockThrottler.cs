using System;
using System.Diagnostics;

namespace ZenteRix.Platform
{
    /// <summary>
    /// Lets work through at most once per interval of wall-clock time. The interval waited is the
    /// update interval, bounded above by the maximum update interval. With updateImmediately the
    /// first ask is let through at once; otherwise the first interval is counted from creation.
    /// </summary>
    public sealed class WallClockThrottler
    {
        private readonly Stopwatch stopwatch;
        private TimeSpan lastUpdate;
        private bool hasUpdated;
        private readonly bool updateImmediately;

        public WallClockThrottler(TimeSpan updateInterval, TimeSpan maximumUpdateInterval, bool updateImmediately = false)
            : this(Stopwatch.StartNew(), updateInterval, maximumUpdateInterval, updateImmediately)
        {
        }

        /// <summary>
        /// Several throttlers can share one running stopwatch.
        /// </summary>
        public WallClockThrottler(Stopwatch stopwatch, TimeSpan updateInterval, TimeSpan maximumUpdateInterval, bool updateImmediately)
        {
            this.stopwatch = stopwatch;
            this.lastUpdate = stopwatch.Elapsed;
            this.updateImmediately = updateImmediately;
            UpdateInterval = updateInterval;
            MaximumUpdateInterval = maximumUpdateInterval;
        }

        public TimeSpan UpdateInterval { get; set; }

        public TimeSpan MaximumUpdateInterval { get; set; }

        /// <summary>
        /// True when the interval has passed since the last time it answered true (which then
        /// counts as an update).
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                TimeSpan now = this.stopwatch.Elapsed;
                TimeSpan interval = UpdateInterval < MaximumUpdateInterval ? UpdateInterval : MaximumUpdateInterval;

                if ((!this.hasUpdated && this.updateImmediately) || now - this.lastUpdate >= interval)
                {
                    this.hasUpdated = true;
                    this.lastUpdate = now;
                    return true;
                }

                return false;
            }
        }
    }
}
