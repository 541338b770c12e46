using System;

namespace ZenteRix.Api.Extensions
{
    public static class NanosecondExtensions
    {
        /// <summary>
        /// How a time is shown: Auto shows the time of day to the millisecond, with the days before it when there are any.
        /// </summary>
        public enum TimeDisplayFormat
        {
            Auto
        }

        /// <summary>
        /// The time (nanoseconds from midnight) as text, e.g. 13:05:42.250 or 1.00:00:05.000.
        /// </summary>
        public static string ToTimeString(this long nanoseconds, TimeDisplayFormat timeDisplayFormat)
        {
            var time = TimeSpan.FromTicks(nanoseconds / 100);
            return time.Days != 0
                ? time.ToString(@"d\.hh\:mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture)
                : time.ToString(@"hh\:mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date and time as nanoseconds (100 ns ticks since 0001-01-01).
        /// </summary>
        public static long ToNanoseconds(this DateTime dateTime)
        {
            return dateTime.Ticks * 100;
        }
    }
}
