using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// Rules for joining runs of samples (<see cref="SampleDelta"/>) that lie on the same
    /// interval grid.
    /// </summary>
    internal static class DeltaExtensions
    {
        /// <summary>
        /// True when the second run can join the first: the first still accepts merges, both have
        /// the same interval and the same phase on it (Delta), and the second overlaps the first or
        /// touches it one interval before its start or after its end. For example [1000, 1040] with
        /// interval 10 joins [1050, 1090] but not [1060, 1090].
        /// </summary>
        public static bool CanMerge(SampleDelta existing, SampleDelta other)
        {
            return existing.CanMerge && OnSameGrid(existing, other) &&
                   other.StartTimestamp <= existing.EndTimestamp + existing.Interval &&
                   other.EndTimestamp >= existing.StartTimestamp - existing.Interval;
        }

        /// <summary>
        /// True when the second run lies wholly inside the first on the same grid, so joining it
        /// adds no sample.
        /// </summary>
        public static bool CanMergeExactly(SampleDelta existing, SampleDelta other)
        {
            return OnSameGrid(existing, other) &&
                   other.StartTimestamp >= existing.StartTimestamp &&
                   other.EndTimestamp <= existing.EndTimestamp;
        }

        /// <summary>
        /// The run that covers both this run and sampleCount samples from timestamp on the same
        /// grid; the phase, interval and merge flag of this run are kept.
        /// </summary>
        public static SampleDelta MergeIntoExistingDelta(this SampleDelta existing, long timestamp, int sampleCount)
        {
            var start = Math.Min(existing.StartTimestamp, timestamp);
            var end = Math.Max(existing.EndTimestamp, timestamp + existing.Interval * (sampleCount - 1));
            var count = (int)((end - start) / existing.Interval) + 1;
            return new SampleDelta(start, existing.Delta, count, existing.Interval, existing.CanMerge);
        }

        private static bool OnSameGrid(SampleDelta existing, SampleDelta other)
        {
            return existing.Interval == other.Interval && existing.Delta == other.Delta;
        }
    }
}
