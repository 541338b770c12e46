/*
 * Integer helpers that move a range endpoint by whole intervals, or count the intervals covering a
 * range, with start and end in either order. A zero interval throws on the division.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal static class TimeRangeHelpers
    {
        /// <summary>
        /// Example: start 0, end 25, interval 10 gives a length of 25 and a quotient of 2. The
        /// remainder bumps that to 3, so end becomes 25 - 30 = -5.
        /// </summary>
        public static long AlignEndToBoundary(long start, long end, long interval)
        {
            var length = Math.Abs(start - end);
            var remainder = length / interval;
            if (start > end)
            {
                if ((length % interval) == 0)
                {
                    remainder--;
                }
                end = end + (remainder * interval);
            }
            else
            {
                if ((length % interval) != 0)
                {
                    remainder++;
                }
                end = end - (remainder * interval);
            }
            return end;
        }

        /// <summary>
        /// Example: start 0, end 25, interval 10 gives start 0 + 2 * 10 = 20. With end 20 the
        /// division is exact, so the count drops to 1 and start becomes 10.
        /// </summary>
        public static long AlignStartToBoundary(long start, long end, long interval)
        {
            var length = Math.Abs(start - end);
            var remainder = length / interval;
            if (start > end)
            {
                if ((length % interval) != 0)
                {
                    remainder++;
                }
                start = start - (remainder * interval);
            }
            else
            {
                if ((length % interval) == 0)
                {
                    remainder--;
                }
                start = start + (remainder * interval);
            }
            return start;
        }

        /// <summary>
        /// Rounds up: a length of 25 with interval 10 gives 3, a length of 20 gives 2, and equal
        /// start and end give 0.
        /// </summary>
        public static long GetSampleCount(long start, long end, long interval)
        {
            var length = Math.Abs(start - end);
            var sampleCount = length / interval;
            if ((length % interval) != 0)
            {
                sampleCount++;
            }
            return sampleCount;
        }
    }
}
