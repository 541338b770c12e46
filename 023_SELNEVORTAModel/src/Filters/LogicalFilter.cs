/*
 * Inner node that combines one or more criteria under And, Or or Nor. It is immutable and compared
 * by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.RTA.Model.Filters
{
    public sealed class LogicalFilter : FilterCriterion
    {
        public LogicalFilter(LogicalOp op, IReadOnlyList<FilterCriterion> criteria)
        {
            Operator = op;
            Criteria = criteria ?? throw new ArgumentNullException(nameof(criteria));
            
            // An empty group is refused, so every LogicalFilter has at least one child.
            if (criteria.Count < 1)
                throw new ArgumentOutOfRangeException("criteria.Count < 1");
        }

        public LogicalOp Operator { get; }

        public IReadOnlyList<FilterCriterion> Criteria { get; }

        /// <summary>
        /// Pre-order depth-first walk: this node first, then each child's full subtree in list
        /// order, produced lazily as the caller iterates.
        /// </summary>
        public override IEnumerable<FilterNode> Traverse()
        {
            yield return this;

            foreach (var c in Criteria)
            {
                foreach (var s in c.Traverse())
                    yield return s;
            }
        }

        private bool Equals(LogicalFilter other)
        {
            // Child order counts, so And(a, b) is not equal to And(b, a), although both hash alike
            // because the XOR below ignores order.
            return Operator == other.Operator && Criteria.SequenceEqual(other.Criteria);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LogicalFilter other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int)Operator * 397;
                return Criteria.Aggregate(hashCode, (h, c) => h ^ c.GetHashCode());
            }
        }
    }
}
