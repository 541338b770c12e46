/*
 * Factory methods that build the conditions a PropertyFilter applies to a property: comparisons,
 * text matches, In/NotIn sets and negations. Each returns an immutable FilterCondition.
 * Single-element sets and double negations are reduced to smaller equivalent nodes along the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELNEVO.RTA.Model.Filters
{
    public abstract class FilterCondition : FilterNode
    {
        public static FilterCondition EqualTo(object value)
        {
            return new Comparison(ComparisonOp.EqualTo, value);
        }

        public static FilterCondition GreaterThan(object value)
        {
            return new Comparison(ComparisonOp.GreaterThan, value);
        }

        public static FilterCondition GreaterThanOrEqualTo(object value)
        {
            return new Comparison(ComparisonOp.GreaterThanOrEqualTo, value);
        }

        public static FilterCondition LessThan(object value)
        {
            return new Comparison(ComparisonOp.LessThan, value);
        }

        public static FilterCondition LessThanOrEqualTo(object value)
        {
            return new Comparison(ComparisonOp.LessThanOrEqualTo, value);
        }

        public static FilterCondition NotEqualTo(object value)
        {
            return new Comparison(ComparisonOp.NotEqualTo, value);
        }

        /// <summary>
        /// Text operators need a non-null string, and checking here means the ArgumentNullException
        /// names this method's own parameter.
        /// </summary>
        public static FilterCondition StartsWith(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            return new TextMatch(TextMatchOp.StartsWith, text);
        }

        public static FilterCondition EndsWith(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            return new TextMatch(TextMatchOp.EndsWith, text);
        }

        public static FilterCondition Contains(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            return new TextMatch(TextMatchOp.Contains, text);
        }

        /// <summary>
        /// A list of one value becomes a plain Comparison, so In(7) yields EqualTo 7 rather than an
        /// Aggregate with one member. An empty list reaches the Aggregate constructor and throws
        /// there.
        /// </summary>
        public static FilterCondition In(IEnumerable<object> values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            // The sequence is materialised once, so Count and indexing don't enumerate it again.
            var valueList = values.ToList();
            if (valueList.Count == 1)
                return new Comparison(ComparisonOp.EqualTo, valueList[0]);

            return new Aggregate(AggregateOp.In, valueList);
        }

        public static FilterCondition In(params object[] values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            if (values.Length == 1)
                return new Comparison(ComparisonOp.EqualTo, values[0]);

            return new Aggregate(AggregateOp.In, new ReadOnlyCollection<object>(values));
        }

        /// <summary>
        /// Mirrors In: NotIn(7) collapses to NotEqualTo 7.
        /// </summary>
        public static FilterCondition NotIn(IEnumerable<object> values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            var valueList = values.ToList();
            if (valueList.Count == 1)
                return new Comparison(ComparisonOp.NotEqualTo, valueList[0]);

            return new Aggregate(AggregateOp.NotIn, valueList);
        }

        public static FilterCondition NotIn(params object[] values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            if (values.Length == 1)
                return new Comparison(ComparisonOp.NotEqualTo, values[0]);

            return new Aggregate(AggregateOp.NotIn, new ReadOnlyCollection<object>(values));
        }

        public static FilterCondition Not(FilterCondition condition)
        {
            if (condition == null)
                throw new ArgumentNullException(nameof(condition));

            // Negating a Negation unwraps it instead of nesting, so Not(Not(EqualTo(1))) returns
            // the original EqualTo(1) node.
            if (condition is Negation negation) return negation.Condition;
            return new Negation(condition);
        }

        /// <summary>
        /// The internal constructor stops other assemblies from deriving new condition kinds. Every
        /// condition an outside caller can build is therefore one of the types defined in this
        /// assembly.
        /// </summary>
        internal FilterCondition()
        {
            
        }
    }
}
