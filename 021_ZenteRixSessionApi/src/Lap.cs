using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     A Lap represents a logical segment of data that shares a common type.
    /// </summary>
    public sealed class Lap
    {
        private readonly int number;
        private readonly LapType type;
        private readonly long startTime;
        private readonly long endTime;

        /// <summary>
        ///     Create a Lap that has a well-known start but no end.
        /// </summary>
        /// <param name="number">lap number</param>
        /// <param name="type">lap type</param>
        /// <param name="startTime">time at start of lap in milliseconds since start of session</param>
        public Lap(int number, LapType type, long startTime)
        {
            // EndTime is left at 0 here, so an open lap reports an end time of zero rather than a
            // marker value.
            this.number = number;
            this.type = type;
            this.startTime = startTime;
        }

        /// <summary>
        ///     Create a Lap with a well-known start and stop time in milliseconds since session start.
        /// </summary>
        /// <param name="number">lap number</param>
        /// <param name="type">lap type</param>
        /// <param name="startTime">start time in milliseconds since session start</param>
        /// <param name="endTime">end time in milliseconds since session start</param>
        public Lap(int number, LapType type, long startTime, long endTime)
        {
            this.number = number;
            this.type = type;
            this.startTime = startTime;
            this.endTime = endTime;
        }


        /// <summary>
        ///     Lap number
        /// </summary>
        public int Number
        {
            get { return number; }
        }

        /// <summary>
        ///     Lap type
        /// </summary>
        public LapType Type
        {
            get { return type; }
        }

        /// <summary>
        ///     Start time (in milliseconds since session start)
        /// </summary>
        public long StartTime
        {
            get { return startTime; }
        }

        /// <summary>
        ///     End time (in milliseconds since session start)
        /// </summary>
        public long EndTime
        {
            get { return endTime; }
        }

        private bool Equals(Lap other)
        {
            // Lap type is compared with static Equals, which also copes with a null type on either
            // side.
            return number == other.number && Equals(type, other.type) && startTime == other.startTime &&
                   endTime == other.endTime;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Lap && Equals((Lap) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is folded in with a multiply by 397 so that laps differing only in
                // field order, such as start 10 and end 20 versus start 20 and end 10, tend to
                // hash apart.
                int hashCode = number;
                hashCode = (hashCode*397) ^ type.GetHashCode();
                hashCode = (hashCode*397) ^ startTime.GetHashCode();
                hashCode = (hashCode*397) ^ endTime.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Equality covers all four fields, so an open lap and the same lap once closed are not
        /// equal.
        /// </summary>
        public static bool operator ==(Lap left, Lap right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Lap left, Lap right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("Number: {0}, Type: {1}, StartTime: {2}, EndTime: {3}", number, type, startTime,
                endTime);
        }
    }
}
