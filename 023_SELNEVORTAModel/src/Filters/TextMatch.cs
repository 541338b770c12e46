/*
 * Leaf condition pairing a TextMatchOp with a required pattern string. It is immutable and
 * compared by value.
 */
using System;
using System.Collections.Generic;

namespace SELNEVO.RTA.Model.Filters
{
    public sealed class TextMatch : FilterCondition
    {
        public TextMatch(TextMatchOp op, string pattern)
        {
            Operator = op;
            Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
        }

        public TextMatchOp Operator { get; }

        public string Pattern { get; }

        public override IEnumerable<FilterNode> Traverse()
        {
            yield return this;
        }

        private bool Equals(TextMatch other)
        {
            // Patterns compare ordinally and case-sensitively, so "Ab" and "ab" make different
            // conditions.
            return Operator == other.Operator && Pattern == other.Pattern;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is TextMatch other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The constructor guarantees Pattern is never null, so no null check is needed
                // before hashing it.
                return ((int)Operator * 397) ^ Pattern.GetHashCode();
            }
        }
    }
}
