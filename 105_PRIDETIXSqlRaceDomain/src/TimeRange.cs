using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A closed range of session time in nanoseconds, from StartTime to EndTime.
    /// </summary>
    [Serializable]
    public readonly struct TimeRange : IEquatable<TimeRange>
    {
        /// <summary>
        /// Neither bound is checked. With endTime below startTime, Span is negative and Contains is
        /// false for every timestamp.
        /// </summary>
        public TimeRange(long startTime, long endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public long StartTime { get; }

        public long EndTime { get; }

        /// <summary>
        /// Length of the range in nanoseconds.
        /// </summary>
        public long Span => EndTime - StartTime;

        public bool Contains(long timestamp)
        {
            // Both ends are inclusive: for 100 - 200, Contains(100) and Contains(200) are both
            // true.
            return timestamp >= StartTime && timestamp <= EndTime;
        }

        public bool Overlaps(TimeRange other)
        {
            // Ranges that only touch still overlap: 0 - 100 and 100 - 200 give true.
            return StartTime <= other.EndTime && other.StartTime <= EndTime;
        }

        public bool Equals(TimeRange other)
        {
            return StartTime == other.StartTime && EndTime == other.EndTime;
        }

        public override bool Equals(object obj)
        {
            return obj is TimeRange other && Equals(other);
        }

        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so equal ranges hash alike.
            return HashCode.Combine(StartTime, EndTime);
        }

        public static bool operator ==(TimeRange left, TimeRange right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(TimeRange left, TimeRange right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return $"{StartTime} - {EndTime}";
        }
    }
}
