/*
 * Leaf condition pairing a ComparisonOp with one scalar operand, which may be null. It is
 * immutable and compares by value.
 */
using System;
using System.Collections.Generic;

namespace SELNEVO.RTA.Model.Filters
{
    public sealed class Comparison : FilterCondition
    {
        public Comparison(ComparisonOp op, object value)
        {
            // Only FilterNode values are refused here; any other object, including null, is
            // accepted as the operand.
            if (value is FilterNode)
                throw new ArgumentException("Comparisons can be made only against scalar values" +
                        " (string, boolean, integer, float or null)");

            Operator = op;
            Value = value;
        }

        public ComparisonOp Operator { get; }

        public object Value { get; }

        public override IEnumerable<FilterNode> Traverse()
        {
            yield return this;
        }

        private bool Equals(Comparison other)
        {
            // Uses the static object.Equals, so two null operands match, and a boxed int 5 differs
            // from a boxed long 5.
            return Operator == other.Operator && Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is Comparison other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((int)Operator * 397) ^ (Value?.GetHashCode() ?? 0);
            }
        }
    }
}
