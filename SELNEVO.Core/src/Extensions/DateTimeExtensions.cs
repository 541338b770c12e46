using System;

namespace SELNEVO.Core.Extensions
{
    /// <summary>
    /// Nanosecond views of <see cref="DateTime"/> values: session timestamps count nanoseconds
    /// since midnight.
    /// </summary>
    public static class DateTimeExtensions
    {
        private const long NanosecondsPerTick = 100;

        /// <summary>
        /// Nanoseconds from the midnight that starts this value's day to the value itself.
        /// </summary>
        public static long NanosecondsSinceMidnight(this DateTime dateTime)
        {
            return (dateTime.Ticks - dateTime.Date.Ticks) * NanosecondsPerTick;
        }

        /// <summary>
        /// Nanoseconds from the Unix epoch (1970-01-01 UTC) to the start of today. With
        /// <paramref name="inTimeZone"/> true, today and its midnight are those of the time zone
        /// whose id is <paramref name="timeZoneId"/>; otherwise UTC midnight is taken.
        /// </summary>
        public static long GetNanoSecondsFromEpochToThisMidnight(bool inTimeZone, string timeZoneId)
        {
            DateTime utcNow = DateTime.UtcNow;
            DateTime midnightUtc;
            if (inTimeZone)
            {
                TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                DateTime zoneMidnight = TimeZoneInfo.ConvertTimeFromUtc(utcNow, zone).Date;
                midnightUtc = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(zoneMidnight, DateTimeKind.Unspecified), zone);
            }
            else
            {
                midnightUtc = utcNow.Date;
            }

            return (midnightUtc.Ticks - DateTime.UnixEpoch.Ticks) * NanosecondsPerTick;
        }
    }
}
