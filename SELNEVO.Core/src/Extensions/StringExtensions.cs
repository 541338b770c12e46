using System;

namespace SELNEVO.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The time zone whose id is this text (Windows or IANA ids both work). An unknown id
        /// throws TimeZoneNotFoundException.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneInfo(this string timeZoneId)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        }
    }
}
