using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// Lets an updateable act once a period: the elapsed time of each update is added up, and once it reaches the period
    /// <see cref="CanUpdate"/> is true for that update and the count starts again. With updateImmediately the first
    /// update is let through at once.
    /// </summary>
    public sealed class Throttler
    {
        private readonly bool updateImmediately;
        private TimeSpan elapsed;
        private bool hasUpdated;

        public Throttler(TimeSpan period)
            : this(period, TimeSpan.Zero, false)
        {
        }

        /// <summary>
        /// The period is set later through <see cref="UpdateInterval"/>.
        /// </summary>
        public Throttler(bool updateImmediately)
            : this(TimeSpan.Zero, TimeSpan.Zero, updateImmediately)
        {
        }

        /// <summary>
        /// elapsed is the time already counted towards the first period.
        /// </summary>
        public Throttler(TimeSpan updateInterval, TimeSpan elapsed, bool updateImmediately)
        {
            UpdateInterval = updateInterval;
            this.elapsed = elapsed;
            this.updateImmediately = updateImmediately;
        }

        public TimeSpan UpdateInterval { get; set; }

        public bool CanUpdate { get; private set; }

        public void Update(TimeSpan elapsedTime)
        {
            elapsed += elapsedTime;
            CanUpdate = (updateImmediately && !hasUpdated) || elapsed >= UpdateInterval;
            if (CanUpdate)
            {
                hasUpdated = true;
                elapsed = TimeSpan.Zero;
            }
        }
    }
}
