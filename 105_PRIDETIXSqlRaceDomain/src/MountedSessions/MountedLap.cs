using System;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    /// <summary>
    /// Represents a lap in the mounted session.
    /// </summary>
    public sealed class MountedLap : IComparable<MountedLap>
    {
        /// <summary>
        /// Creates unit value representing a recorded/generated lap in the mounted session.
        /// </summary>
        /// <param name="startTime">The start of the recorded lap.</param>
        /// <param name="number">The lap number.</param>
        /// <param name="triggerSource">The source of the recorded lap.</param>
        public MountedLap(long startTime, short number, byte triggerSource = 0)
        {
            this.StartTime = startTime;
            this.Number = number;
            this.TriggerSource = triggerSource;
        }

        /// <summary>
        /// Start time of the recorded lap.
        /// </summary>
        public long StartTime { get; }

        /// <summary>
        /// Lap number characterises the lap - can be any number from 1 to short.MaxValue.
        /// </summary>
        public short Number { get; }

        /// <summary>
        /// The source of the recorded lap.
        /// </summary>
        public byte TriggerSource { get; }

        /// <summary>
        /// Tuple deconstructor for <see cref="MountedLap"/>.
        /// </summary>
        public void Deconstruct(out long startTime, out int number, out byte triggerSource)
        {
            startTime = this.StartTime;
            // Number is widened to int in the deconstructed tuple.
            number = this.Number;
            triggerSource = this.TriggerSource;
        }

        /// <inheritdoc />
        public int CompareTo(MountedLap other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other is null)
            {
                return 1;
            }

            // Laps sort by start time first and then by number; TriggerSource is not compared, so
            // CompareTo can return 0 for laps that Equals treats as different.
            int compareTo = this.StartTime.CompareTo(other.StartTime);
            if (compareTo != 0)
            {
                return compareTo;
            }

            return this.Number.CompareTo(other.Number);
        }

        /// <summary>
        /// Private overload; the public Equals has already ruled out null.
        /// </summary>
        private bool Equals(MountedLap other) => this.StartTime == other.StartTime && this.Number == other.Number && this.TriggerSource == other.TriggerSource;

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is MountedLap lap && this.Equals(lap);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same three fields as Equals. The 397 multipliers overflow inside
                // unchecked and wrap around without throwing.
                return ((this.StartTime.GetHashCode() * 397) ^ this.Number) * 397 ^ this.TriggerSource.GetHashCode();
            }
        }

        /// <inheritdoc />
        public static bool operator ==(MountedLap left, MountedLap right)
        {
            // Calls static object.Equals, so two nulls are equal and a single null is not.
            return Equals(left, right);
        }

        /// <inheritdoc />
        public static bool operator !=(MountedLap left, MountedLap right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{nameof(this.StartTime)}: {this.StartTime}, {nameof(this.Number)}: {this.Number}, {nameof(this.TriggerSource)}: {this.TriggerSource}";
        }
    }
}
