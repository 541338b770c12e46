/*
 * Produces nanosecond timestamps from the Windows high-resolution performance counter, anchored to
 * wall-clock time read once. The first call to either GetTimeInNanoSeconds method runs the setup.
 * Setup stores the counter frequency, a reference counter reading and the matching time since
 * local midnight, and later calls add the counter ticks elapsed since that reading.
 * GetTimeInNanoSecondsSinceMidnight reads the clock directly and needs no setup.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SELNEVO.Core.Extensions;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal static class PreciseTimeFunctions
    {
        private static readonly decimal TickMultiplier = 1_000_000_000;
        private static long frequency;
        private static bool configured;
        private static long referenceCurrentTime;
        private static long referenceTimeInTicks;
        private static long nanoSecondsSinceEpoch;
        private static long ticksSinceEpoch;

        [DllImport("Kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool QueryPerformanceCounter(out long performanceCount);

        [DllImport("Kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool QueryPerformanceFrequency(out long frequency);

        private static void SetupHighPerformanceCounters()
        {
            // Clears cached time-zone data, so TimeZoneInfo.Local reflects the current system
            // setting before its Id is used.
            TimeZoneInfo.ClearCachedData();
            var tz = TimeZoneInfo.Local.Id;
            QueryPerformanceFrequency(out frequency);
            QueryPerformanceCounter(out referenceTimeInTicks);
            nanoSecondsSinceEpoch = SELNEVO.Core.Extensions.DateTimeExtensions.GetNanoSecondsFromEpochToThisMidnight(true, tz);
            // Converts nanoseconds to counter ticks: ticks = ns * frequency / 1e9. The product is
            // computed in double before the divide, so it does not overflow for large values.
            ticksSinceEpoch = (long)((nanoSecondsSinceEpoch * (double)frequency) / (double) TickMultiplier);
            referenceCurrentTime = GetDateTimeInNanoSeconds(DateTime.Now);
            configured = true;
        }

        private static long GetCurrentDateTimeInNanoSeconds()
        {
            var now = DateTime.Now;
            var midNight = new DateTime(now.Year, now.Month, now.Day);
            return Convert.ToInt64((now.Ticks - midNight.Ticks) * 100);
        }

        private static long GetDateTimeInNanoSeconds(this DateTime self)
        {
            var now = self;
            var midNight = DateTime.Today;
            // DateTime ticks are 100 ns: 10:00:00 is 360,000,000,000 ticks past midnight, which
            // gives 36,000,000,000,000 ns.
            return Convert.ToInt64((now.Ticks - midNight.Ticks) * 100);
        }

        public static long GetTimeInNanoSecondsSinceMidnight()
        {
            return DateTime.Now.NanosecondsSinceMidnight();
        }


        public static long GetTimeInNanoSeconds()
        {
            if (!configured) SetupHighPerformanceCounters();

            long now;
            QueryPerformanceCounter(out now);
            // Elapsed counter ticks are scaled to nanoseconds as ticks * 1e9 / frequency, so 5,000
            // ticks at 10,000,000 per second is 500,000 ns.
            var refRedaction = (now - referenceTimeInTicks) * (double)TickMultiplier / frequency;
            // The anchor is set only once, so after local midnight the result keeps growing past
            // one day's worth of nanoseconds rather than restarting.
            return referenceCurrentTime + (long)refRedaction;
        }


        public static long GetTimeInNanoSeconds2()
        {
            if (!configured) SetupHighPerformanceCounters();
            long now;
            QueryPerformanceCounter(out now);
            // Subtracts the converted midnight-from-epoch tick count from the raw counter value,
            // then scales the difference to nanoseconds.
            return (long)((now - ticksSinceEpoch) * (double)TickMultiplier / frequency);
        }
    }
}
