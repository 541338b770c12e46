using System;

namespace ZenteRix.Api.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The time span in nanoseconds (a tick is 100 ns).
        /// </summary>
        public static long ToNanoseconds(this TimeSpan timeSpan)
        {
            return timeSpan.Ticks * 100;
        }
    }
}
