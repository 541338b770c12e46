using System;

namespace ZenteRix.Api.Extensions
{
    public static class LongExtensions
    {
        /// <summary>
        /// A time in nanoseconds as a TimeSpan (100 ns ticks).
        /// </summary>
        public static TimeSpan ToTimeSpan(this long nanoseconds)
        {
            return TimeSpan.FromTicks(nanoseconds / 100);
        }

        /// <summary>
        /// A time in nanoseconds from the epoch date (without one, from the start of day one) as a date and time.
        /// </summary>
        public static DateTime ToDateTime(this long nanoseconds, DateTime epoch = default)
        {
            return epoch.AddTicks(nanoseconds / 100);
        }
    }
}
