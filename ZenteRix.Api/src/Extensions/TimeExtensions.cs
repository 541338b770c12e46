using System;
using System.Globalization;

namespace ZenteRix.Api.Extensions
{
    public static class TimeExtensions
    {
        /// <summary>
        /// A time span in nanoseconds as text (h:mm:ss with the given number of second decimals; a leading "-"
        /// when negative).
        /// </summary>
        /// <summary>
        /// The time of day the nanoseconds from the session's epoch are (hh:mm:ss with the given second decimals); without
        /// an epoch, as <see cref="ToTimeString(long, int)"/>.
        /// </summary>
        public static string ToTimeString(this long nanoseconds, DateTime? sessionEpoch, int decimals)
        {
            if (sessionEpoch == null)
            {
                return nanoseconds.ToTimeString(decimals);
            }

            var timeOfDay = sessionEpoch.Value.AddTicks(nanoseconds / 100).TimeOfDay;
            return (timeOfDay.Ticks * 100).ToTimeString(decimals);
        }

        /// <summary>
        /// The calendar date (short date of the current culture) the nanoseconds from the session's epoch fall on.
        /// </summary>
        public static string ToDateTimeString(this double nanoseconds, DateTime sessionEpoch)
        {
            return sessionEpoch.AddTicks((long)(nanoseconds / 100)).ToString("d", CultureInfo.CurrentCulture);
        }

        public static string ToTimeString(this long nanoseconds, int decimals = 3)
        {
            var span = TimeSpan.FromTicks(Math.Abs(nanoseconds) / 100);
            var seconds = (span.Seconds + span.Milliseconds / 1000.0 + (span.Ticks % TimeSpan.TicksPerMillisecond) / (double)TimeSpan.TicksPerSecond)
                .ToString("0" + (decimals > 0 ? "." + new string('0', decimals) : string.Empty), CultureInfo.InvariantCulture);
            if (seconds.IndexOf('.') == 1 || (decimals == 0 && seconds.Length == 1))
            {
                seconds = "0" + seconds;
            }

            return (nanoseconds < 0 ? "-" : string.Empty) + $"{(int)span.TotalHours}:{span.Minutes:00}:{seconds}";
        }
    }
}
