/*
 * Tracks which parts of a timestamp range have been processed. Processed spans are kept as
 * inclusive ranges keyed by start time, and spans that overlap or lie within maximumGap of each
 * other are merged. Callers record spans with RecordProcessedRange, then query the gaps still
 * unprocessed over the tracked range or any window. UpdateTrackedRange can widen the tracked range
 * later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal class TimerangeProcessingRecord
    {
        /// <summary>
        /// The largest distance from one range's end to the next range's start that still merges
        /// them. The two shorter constructors use 1, which joins exactly adjacent inclusive ranges
        /// such as [0,9] and [10,19].
        /// </summary>
        private readonly long maximumGap;
        /// <summary>
        /// Sorted by start time and, after each RecordProcessedRange, holds no overlapping or
        /// mergeable neighbours.
        /// </summary>
        private readonly SortedList<long, TimeRange> processedRanges = new SortedList<long, TimeRange>();
        /// <summary>
        /// Counts recorded spans already covered by an entry with the same start; it appears only
        /// in ToString.
        /// </summary>
        private int processedAlready;

        public TimerangeProcessingRecord(long startTime, long endTime)
            : this(new TimeRange(startTime, endTime))
        {
        }

        public TimerangeProcessingRecord(TimeRange timeRange)
            : this(timeRange, 1)
        {
            TrackedTimeRange = timeRange;
        }

        public TimerangeProcessingRecord(TimeRange timeRange, long maximumGap)
        {
            this.maximumGap = maximumGap;
            TrackedTimeRange = timeRange;
        }

        public TimeRange TrackedTimeRange { get; private set; }

        public void RecordProcessedRange(long startTime, long endTime)
        {
            TimeRange processedRange;
            // Only an entry with exactly the same start is checked here. Overlaps with other
            // entries are resolved by the merge pass below.
            if (processedRanges.TryGetValue(startTime, out processedRange))
            {
                //Expand range
                if (endTime <= processedRange.EndTime)
                {
                    //Section was being processed again.
                    processedAlready++;
                    return;
                }
                processedRanges[startTime] = new TimeRange(startTime, endTime); //Expand range
            }
            else
            {
                processedRanges[startTime] = new TimeRange(startTime, endTime);
            }

            var i = 0;
            // i is not advanced after a merge, so the widened range is compared with its new
            // neighbour. With gap 1, [0,9], [10,19] and [25,30] become [0,19] and [25,30], since
            // 10-9=1 but 25-19=6.
            while (i < processedRanges.Values.Count - 1)
            {
                var firstRange = processedRanges.Values[i];
                var secondRange = processedRanges.Values[i + 1];

                // Overlaps give a negative difference and also merge. Math.Max keeps the outer end
                // when the second range lies wholly inside the first.
                if (secondRange.StartTime - firstRange.EndTime <= maximumGap)
                {
                    //Overlapping ranges, merge and ignore these
                    processedRanges[firstRange.StartTime] = new TimeRange(firstRange.StartTime,
                                                                          Math.Max(firstRange.EndTime,
                                                                                   secondRange.EndTime));
                    processedRanges.RemoveAt(i + 1);
                }
                else
                {
                    //No overlap
                    i++;
                }
            }
        }

        public List<TimeRange> GetProcessedRanges()
        {
            return processedRanges.Values.ToList();
        }

        public List<TimeRange> GetNotProcessedRanges()
        {
            return GetNotProcessedRanges(TrackedTimeRange.StartTime, TrackedTimeRange.EndTime);
        }

        /// <summary>
        /// Walks the sorted processed ranges, emitting the inclusive gap from currentTime up to
        /// each range's start, then the tail. For window [0,100] with processed [10,20] and
        /// [50,60], the result is [0,9], [21,49] and [61,100]. Ranges ending before the window are
        /// skipped, scanning stops at the first range starting after it, and with nothing processed
        /// the whole window is returned.
        /// </summary>
        public List<TimeRange> GetNotProcessedRanges(long startTimeStamp, long endTimeStamp)
        {
            var ranges = processedRanges.Values;
            var notProcessedRanges = new List<TimeRange>();
            var currentTime = startTimeStamp;
            if (ranges.Count > 0)
            {
                foreach (var processedRange in ranges)
                {
                    if (processedRange.StartTime > endTimeStamp)
                    {
                        break;
                    }
                    else if (processedRange.EndTime >= startTimeStamp)
                    {
                        if (processedRange.StartTime > currentTime)
                        {
                            var notProcessedEndTime = processedRange.StartTime - 1;
                            notProcessedRanges.Add(new TimeRange(currentTime, notProcessedEndTime));
                        }
                        // Resumes just past the covered span. A range reaching beyond endTimeStamp
                        // leaves currentTime past it, so no tail is added.
                        currentTime = processedRange.EndTime + 1;
                    }
                }
                // The inclusive comparison means that a single uncovered final tick equal to
                // currentTime is reported.
                if (endTimeStamp >= currentTime)
                {
                    notProcessedRanges.Add(new TimeRange(currentTime, endTimeStamp));
                }
            }
            else
            {
                notProcessedRanges.Add(new TimeRange(currentTime, endTimeStamp));
            }

            return notProcessedRanges;
        }

        /// <summary>
        /// Only widens and reports whether either bound moved: [0,100] with [50,150] becomes
        /// [0,150] and returns true, while [20,80] returns false.
        /// </summary>
        public bool UpdateTrackedRange(TimeRange timeRange)
        {
            var newStartTime = Math.Min(TrackedTimeRange.StartTime, timeRange.StartTime);
            var newEndTime = Math.Max(TrackedTimeRange.EndTime, timeRange.EndTime);
            var growthOccurred = newStartTime < TrackedTimeRange.StartTime || newEndTime > TrackedTimeRange.EndTime;
            TrackedTimeRange = new TimeRange(newStartTime, newEndTime);

            return growthOccurred;
        }

        public override string ToString()
        {
            return string.Format("TrackedTimeRange: {0}, MaximumGap: {1}, ProcessedRanges: {2} (processedAlready {3})", TrackedTimeRange, maximumGap,
                                 processedRanges.Count, processedAlready);
        }

        /// <summary>
        /// Interleaves processed and unprocessed spans by start time into one debug listing.
        /// </summary>
        internal void LogRanges()
        {
            var processedRanges = GetProcessedRanges();
            var notProcessedRanges = GetNotProcessedRanges();
            SortedList<long, string> sortedRanges = new SortedList<long, string>();
            foreach (var range in processedRanges)
            {
                sortedRanges.Add(range.StartTime, string.Format("{0},{1}    Processed", range.StartTime, range.EndTime));
            }
            foreach (var range in notProcessedRanges)
            {
                sortedRanges.Add(range.StartTime, string.Format("{0},{1}    NotProcessed", range.StartTime, range.EndTime));
            }

            foreach (var range in sortedRanges)
            {
                Log.Debug("{0}, {1}", range.Key, range.Value);
            }
        }
    }
}
