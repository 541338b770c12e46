/*
 * Measures elapsed time in nanoseconds from the Windows performance counter, scaled by
 * QueryPerformanceFrequency. Start records the counter and clears the stop value, and Stop records
 * it again. ElapsedNanoSeconds reads the live counter while stopTime is zero, so the value keeps
 * growing until Stop. A zero startTime means not started, and elapsed is then 0.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIDETIX.OCS.Metrics
{
    public class PreciseStopwatch
    {
        private long startTime;
        private long stopTime;
        private long frequency;
        /// <summary>
        /// Nanoseconds per second, used to scale counter ticks; set by every constructor.
        /// </summary>
        private static decimal tickMultiplier;
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long performanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long frequency);

        public PreciseStopwatch()
        {
            startTime = 0;
            stopTime = 0;
            tickMultiplier = 1000000000;
            // Construction throws when the frequency query fails, so any instance that exists has
            // a frequency from the system.
            if (QueryPerformanceFrequency(out frequency) == false)
            {
                // No hi-perf support
                throw new NotSupportedException("PreciseStopwatch not supported on current operating system");
            }
        }

        public double ElapsedNanoSeconds
        {
            get
            {
                long endTime = stopTime;
                if (endTime == 0)
                    QueryPerformanceCounter(out endTime);
                if (startTime != 0)
                    return ((endTime - startTime) * (double)tickMultiplier / frequency);
                return 0;
            }
        }
        public static PreciseStopwatch StartNew()
        {
            var stopwatch = new PreciseStopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public void Start()
        {
            QueryPerformanceCounter(out startTime);
            stopTime = 0;
        }
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        /// <summary>
        /// Zeroing both makes ElapsedNanoSeconds read 0 until Start is called again.
        /// </summary>
        public void Reset()
        {
            startTime = 0;
            stopTime = 0;
        }


    }
}
