/*
 * Leaf filter condition that tests a value against a fixed set of scalar operands chosen by an
 * AggregateOp. It is immutable and compares by value, so equal trees built separately compare and
 * hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.RTA.Model.Filters
{
    public sealed class Aggregate : FilterCondition
    {
        public Aggregate(AggregateOp op, IReadOnlyList<object> values)
        {
            Operator = op;
            Values = values ?? throw new ArgumentNullException(nameof(values));

            // The query parser rejects an empty array before it gets here, but the In and NotIn
            // factories pass an empty list straight through, so they throw from this check.
            if (values.Count < 1)
                throw new ArgumentOutOfRangeException("values.Count < 1");

            if (values.Any(v => v is FilterNode))
                throw new ArgumentException("Aggregates can be made only of scalar values" +
                        " (string, boolean, integer, float or null)");
        }

        public AggregateOp Operator { get; }

        public IReadOnlyList<object> Values { get; }

        public override IEnumerable<FilterNode> Traverse()
        {
            yield return this;
        }
        
        private bool Equals(Aggregate other)
        {
            // Order matters: operands [1, 2] and [2, 1] are not equal, and each pair of operands
            // is compared with object.Equals.
            return Operator == other.Operator && Values.SequenceEqual(other.Values);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is Aggregate other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int)Operator * 397;
                // XOR of the operand hashes ignores order, which still agrees with the
                // order-sensitive Equals because equal sequences give equal hashes.
                return Values.Aggregate(hashCode, (h, v) => h ^ (v?.GetHashCode() ?? 0));
            }
        }
    }
}
