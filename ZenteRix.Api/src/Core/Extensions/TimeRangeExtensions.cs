using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Data;

namespace ZenteRix.Api.Core.Extensions
{
    public static class TimeRangeExtensions
    {
        /// <summary>
        /// Whether there is a range and it ends after it starts.
        /// </summary>
        public static bool IsValid(this TimeRange timeRange)
        {
            return timeRange != null && timeRange.End > timeRange.Start;
        }

        /// <summary>
        /// The ranges with those that overlap or touch merged into one, in start order.
        /// </summary>
        public static IEnumerable<TimeRange> MergeOverLaps(this IEnumerable<TimeRange> timeRanges)
        {
            var merged = new List<TimeRange>();
            foreach (var range in timeRanges.OrderBy(r => r.Start))
            {
                var last = merged.Count > 0 ? merged[merged.Count - 1] : null;
                if (last != null && range.Start <= last.End)
                {
                    merged[merged.Count - 1] = new TimeRange(last.Start, Math.Max(last.End, range.End));
                }
                else
                {
                    merged.Add(range);
                }
            }

            return merged;
        }
    }
}
