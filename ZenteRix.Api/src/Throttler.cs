using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// Lets an updateable act once a period: the elapsed time of each update is added up, and once it reaches the period
    /// <see cref="CanUpdate"/> is true for that update and the count starts again.
    /// </summary>
    public sealed class Throttler
    {
        private readonly TimeSpan period;
        private TimeSpan elapsed;

        public Throttler(TimeSpan period)
        {
            this.period = period;
        }

        public bool CanUpdate { get; private set; }

        public void Update(TimeSpan elapsedTime)
        {
            elapsed += elapsedTime;
            CanUpdate = elapsed >= period;
            if (CanUpdate)
            {
                elapsed = TimeSpan.Zero;
            }
        }
    }
}
