using System;
using System.Diagnostics;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The clock the engine reads for cache ageing and timings.
    /// </summary>
    internal static class SystemTime
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static DateTime Now => DateTime.Now;

        public static long Ticks => DateTime.Now.Ticks;

        /// <summary>
        /// Milliseconds on a monotonic clock, for measuring how long data has been held.
        /// </summary>
        public static long CurrentTimeInMilliseconds => Clock.ElapsedMilliseconds;
    }
}
