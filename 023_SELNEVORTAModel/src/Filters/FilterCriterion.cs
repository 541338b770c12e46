/*
 * Factory methods for the criterion side of the filter tree: property filters that pair a name
 * with a condition, and And/Or/Nor groups of criteria. It also gathers the property names a whole
 * tree refers to by walking Traverse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELNEVO.RTA.Model.Filters
{
    public abstract class FilterCriterion : FilterNode
    {
        /// <summary>
        /// A single criterion is returned as it is, with no wrapping And. An empty sequence reaches
        /// the LogicalFilter constructor and throws.
        /// </summary>
        public static FilterCriterion All(IEnumerable<FilterCriterion> criteria)
        {
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            var criterionList = criteria.ToList();
            if (criterionList.Count == 1)
                return criterionList[0];

            return new LogicalFilter(LogicalOp.And, criterionList);
        }

        public static FilterCriterion All(params FilterCriterion[] criteria)
        {
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            if (criteria.Length == 1)
                return criteria[0];

            return new LogicalFilter(LogicalOp.And, new ReadOnlyCollection<FilterCriterion>(criteria));
        }

        /// <summary>
        /// Same collapsing rule as All: Any(x) is just x.
        /// </summary>
        public static FilterCriterion Any(IEnumerable<FilterCriterion> criteria)
        {
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            var criterionList = criteria.ToList();
            if (criterionList.Count == 1)
                return criterionList[0];

            return new LogicalFilter(LogicalOp.Or, criterionList);
        }

        public static FilterCriterion Any(params FilterCriterion[] criteria)
        {
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            if (criteria.Length == 1)
                return criteria[0];

            return new LogicalFilter(LogicalOp.Or, new ReadOnlyCollection<FilterCriterion>(criteria));
        }

        /// <summary>
        /// There is no single-element shortcut here. A Nor of one criterion means its negation, so
        /// returning the criterion itself would invert the result.
        /// </summary>
        public static FilterCriterion None(IEnumerable<FilterCriterion> criteria)
        {
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            return new LogicalFilter(LogicalOp.Nor, criteria.ToList());
        }

        public static FilterCriterion None(params FilterCriterion[] criteria)
        {
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            return new LogicalFilter(LogicalOp.Nor, new ReadOnlyCollection<FilterCriterion>(criteria));
        }

        /// <summary>
        /// Each Match overload boxes its value as that exact type. Match("n", 5) stores a long and
        /// Match("n", 5.0) stores a double, which matches what the JSON parser produces for integer
        /// and float tokens.
        /// </summary>
        public static PropertyFilter Match(string property, string value)
        {
            return new PropertyFilter(property, new Comparison(ComparisonOp.EqualTo, value));
        }

        public static PropertyFilter Match(string property, bool value)
        {
            return new PropertyFilter(property, new Comparison(ComparisonOp.EqualTo, value));
        }

        public static PropertyFilter Match(string property, long value)
        {
            return new PropertyFilter(property, new Comparison(ComparisonOp.EqualTo, value));
        }

        public static PropertyFilter Match(string property, double value)
        {
            return new PropertyFilter(property, new Comparison(ComparisonOp.EqualTo, value));
        }

        public static PropertyFilter Where(string property, FilterCondition condition)
        {
            return new PropertyFilter(property, condition);
        }

        /// <summary>
        /// The internal constructor keeps subclasses inside this assembly.
        /// </summary>
        internal FilterCriterion()
        {
            
        }
        
        /// <summary>
        /// Collects every PropertyFilter at any depth of And/Or/Nor nesting, and a name used twice
        /// appears once. For Any(Match("a",1), All(Match("a",2), Match("b",3))) the result is {a,
        /// b}.
        /// </summary>
        public ISet<string> DistinctProperties()
        {
            return new HashSet<string>(Traverse().OfType<PropertyFilter>().Select(p => p.Property));
        }
    }
}
