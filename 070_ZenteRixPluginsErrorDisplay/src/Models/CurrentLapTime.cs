/*
 * Value type describing a lap window by a current timestamp, a start and an optional end. Equality
 * compares all three fields, and IsWithinRange tests a timestamp against the window.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.ErrorDisplay.Models
{
    struct CurrentLapTime : IEquatable<CurrentLapTime>
    {
        public static readonly CurrentLapTime Empty = new CurrentLapTime();

        internal CurrentLapTime(long current, long start, long? end)
        {
            // This will initialize all members to their default values
            this = new CurrentLapTime();

            // Setting auto-properties calls their setters on this. A struct constructor may do
            // that only once this is fully assigned, which is why the whole-struct assignment
            // comes first.
            this.Current = current;
            this.Start = start;
            this.End = end;
        }

        public long Current { get; private set; }

        public long Start { get; private set; }

        public long? End { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is CurrentLapTime && this.Equals((CurrentLapTime) obj);
        }

        public bool IsWithinRange(long timestamp)
        {
            // Both bounds are inclusive and a null End leaves the window open. With Start 100 and
            // End null, 5000 is accepted and 99 is rejected; with End 200, 200 passes and 201
            // fails.
            return timestamp >= this.Start && timestamp <= this.End.GetValueOrDefault(long.MaxValue);
        }

        #region IEquatable<CurrentLapTime> Members

        public bool Equals(CurrentLapTime other)
        {
            return this.Current == other.Current && this.Start == other.Start && this.End == other.End;
        }

        #endregion

        public override int GetHashCode()
        {
            return this.Current.GetHashCode() ^ this.Start.GetHashCode() ^ this.End.GetHashCode();
        }

        #region Comparison Operators

        public static bool operator ==(CurrentLapTime first, CurrentLapTime second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(CurrentLapTime first, CurrentLapTime second)
        {
            return !(first == second);
        }

        #endregion
    }
}
