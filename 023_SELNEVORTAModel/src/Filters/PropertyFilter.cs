/*
 * Leaf criterion binding a property name to the condition tested against that property's value.
 * The name and the condition are both required, and the node compares by value.
 */
using System;
using System.Collections.Generic;

namespace SELNEVO.RTA.Model.Filters
{
    public sealed class PropertyFilter : FilterCriterion
    {
        public PropertyFilter(string property, FilterCondition condition)
        {
            Property = property ?? throw new ArgumentNullException(nameof(property));
            Condition = condition ?? throw new ArgumentNullException(nameof(condition));
        }

        public string Property { get; }

        public FilterCondition Condition { get; }

        /// <summary>
        /// Yields itself and then the condition subtree, which lets DistinctProperties find this
        /// node while nested Negation nodes stay visible to callers.
        /// </summary>
        public override IEnumerable<FilterNode> Traverse()
        {
            yield return this;

            foreach (var s in Condition.Traverse())
                yield return s;
        }

        private bool Equals(PropertyFilter other)
        {
            // String == is ordinal and case-sensitive, so "Name" and "name" are different
            // properties.
            return Property == other.Property && Condition.Equals(other.Condition);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is PropertyFilter other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Property.GetHashCode() * 397) ^ Condition.GetHashCode();
            }
        }
    }
}
