/*
 * Gives the time of day in nanoseconds since local midnight at performance-counter resolution. The
 * first call records the counter and a DateTime.Now-based time of day as a reference pair. Each
 * call adds the counter ticks elapsed since that reference, scaled to nanoseconds, to the
 * reference time.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIDETIX.OCS.Metrics
{
    static class PreciseTimeFunctions
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long performanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long frequency);

        private static long frequency;
        private static bool configured;
        private static long referenceCurrentTime;
        private static long referenceTimeInTicks;
        static readonly decimal TickMultiplier = 1000000000;

        private static void SetupHighPerformanceCounters()
        {
            QueryPerformanceFrequency(out frequency);
            QueryPerformanceCounter(out referenceTimeInTicks);
            referenceCurrentTime = GetCurrentDateTimeInNanoSeconds();
            configured = true;
        }

        private static long GetCurrentDateTimeInNanoSeconds()
        {
            // Needs Ticks to nanoseconds
            var current = DateTime.Now;
            var midnight = new DateTime(current.Year, current.Month, current.Day);
            // DateTime ticks are 100 ns each; at 01:00:00 there are 36,000,000,000 ticks since
            // midnight, which gives 3,600,000,000,000 ns.
            return Convert.ToInt64(((current.Ticks - midnight.Ticks)) * 100);
        }

        public static long GetTimeInNanoSeconds()
        {
            // The reference pair is taken on the first call only.
            if (!configured)
            {
                SetupHighPerformanceCounters();
            }
            long t2;
            QueryPerformanceCounter(out t2);
            // With a frequency of 10,000,000, 5,000 counts since the reference add 500,000 ns.
            var timeInTicks = (t2 - referenceTimeInTicks) * (double)TickMultiplier / frequency;
            return (referenceCurrentTime + (long)timeInTicks);
        }
    }
}
