/*
 * Condition wrapper that inverts one required inner condition. Equality and hashing are delegated
 * to that inner condition.
 */
using System;
using System.Collections.Generic;

namespace SELNEVO.RTA.Model.Filters
{
    public sealed class Negation : FilterCondition
    {
        public Negation(FilterCondition condition)
        {
            Condition = condition ?? throw new ArgumentNullException(nameof(condition));
        }

        public FilterCondition Condition { get; }

        public override IEnumerable<FilterNode> Traverse()
        {
            yield return this;

            foreach (var s in Condition.Traverse())
                yield return s;
        }

        private bool Equals(Negation other)
        {
            return Condition.Equals(other.Condition);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is Negation other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Gives the same hash as the inner condition, so Negation(x) and x share a hash. They
            // are still never Equal, because Equals requires both sides to be Negation.
            return Condition.GetHashCode();
        }
    }
}
