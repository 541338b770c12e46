using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.RTA.Model.Data
{
    /// <summary>
    /// An immutable set of channel ids held as sorted, non-overlapping, non-adjacent ranges.
    /// Written as the ranges joined by commas, e.g. "1-4,7".
    /// </summary>
    public sealed class ChannelRangeSet
    {
        private readonly ChannelRange[] ranges;

        private ChannelRangeSet(ChannelRange[] ranges)
        {
            this.ranges = ranges;
        }

        public static ChannelRangeSet Of(params ChannelRange[] ranges)
        {
            return Of((IEnumerable<ChannelRange>)ranges);
        }

        /// <summary>
        /// Builds a set from ranges in any order; overlapping and adjacent ranges are merged.
        /// </summary>
        public static ChannelRangeSet Of(IEnumerable<ChannelRange> ranges)
        {
            if (ranges == null)
                throw new ArgumentNullException(nameof(ranges));

            var merged = new List<ChannelRange>();
            foreach (var range in ranges.OrderBy(r => r.First))
            {
                if (merged.Count > 0)
                {
                    var last = merged[merged.Count - 1];
                    if (range.First <= (long)last.Last + 1)
                    {
                        merged[merged.Count - 1] = new ChannelRange(last.First, Math.Max(last.Last, range.Last));
                        continue;
                    }
                }

                merged.Add(range);
            }

            return new ChannelRangeSet(merged.ToArray());
        }

        public bool IsEmpty => ranges.Length == 0;

        /// <summary>
        /// Number of channel ids in the set.
        /// </summary>
        public long ChannelIdCount => ranges.Sum(r => r.Count);

        public bool Contains(uint channelId)
        {
            int lo = 0, hi = ranges.Length - 1;
            while (lo <= hi)
            {
                var mid = (lo + hi) >> 1;
                var range = ranges[mid];
                if (channelId < range.First)
                    hi = mid - 1;
                else if (channelId > range.Last)
                    lo = mid + 1;
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Lists the channel ids of the set in ascending order.
        /// </summary>
        public IEnumerable<uint> ChannelIds()
        {
            foreach (var range in ranges)
            {
                for (var id = (long)range.First; id <= range.Last; id++)
                    yield return (uint)id;
            }
        }

        /// <summary>
        /// Returns the channels of this set that are not in <paramref name="other"/>; this same
        /// instance when the two sets share no channel.
        /// </summary>
        public ChannelRangeSet Subtract(ChannelRangeSet other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            var result = new List<ChannelRange>();
            var changed = false;
            foreach (var range in ranges)
            {
                long start = range.First;
                long end = range.Last;
                foreach (var cut in other.ranges)
                {
                    if (cut.Last < start)
                        continue;
                    if (cut.First > end)
                        break;

                    changed = true;
                    if (cut.First > start)
                        result.Add(new ChannelRange((uint)start, cut.First - 1));
                    start = (long)cut.Last + 1;
                    if (start > end)
                        break;
                }

                if (start <= end)
                    result.Add(new ChannelRange((uint)start, (uint)end));
            }

            return changed ? new ChannelRangeSet(result.ToArray()) : this;
        }

        public override string ToString()
        {
            return string.Join(",", ranges.Select(r => r.ToString()));
        }
    }
}
