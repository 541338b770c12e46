/*
 * Turns a MatchingRule into the SQL comparison operator and the parameter value that goes with it,
 * so that one rule yields a "column operator parameter" condition. IsEmpty and IsNotEmpty come out
 * as = or != against an empty string. Rules other than Contains and DoesNotContain pass their
 * value through unchanged.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Query.Matching
{
    internal static class MatchingExtensions
    {
        /// <summary>
        /// Rules other than the ten listed here, RegularExpression among them, have no SQL form and
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetOperator(this MatchingRule rule)
        {
            switch (rule)
            {
                case MatchingRule.Contains:
                    return "LIKE";
                case MatchingRule.DoesNotContain:
                    return "NOT LIKE";
                case MatchingRule.IsEmpty:
                    return "=";
                case MatchingRule.IsNotEmpty:
                    return "!=";
                case MatchingRule.EqualTo:
                    return "=";
                case MatchingRule.NotEqualTo:
                    return "!=";
                case MatchingRule.LessThan:
                    return "<";
                case MatchingRule.GreaterThan:
                    return ">";
                case MatchingRule.LessThanOrEquals:
                    return "<=";
                case MatchingRule.GreaterThanOrEquals:
                    return ">=";
                default:
                    throw new ArgumentOutOfRangeException("rule");
            }
        }

        public static string GetValue(this MatchingRule rule, string value)
        {
            var matchingValue = value;

            switch (rule)
            {
                case MatchingRule.Contains:
                case MatchingRule.DoesNotContain:
                    // LIKE wildcards are escaped by wrapping them in brackets, and then % is added
                    // at both ends. "[" must be escaped first, or the brackets added for _ and %
                    // would be escaped again. Example: "a_5%" becomes "%a[_]5[%]%".
                    matchingValue = matchingValue.Replace("[", "[[]");
                    matchingValue = matchingValue.Replace("_", "[_]");
                    matchingValue = matchingValue.Replace("%", "[%]");
                    matchingValue = $"%{matchingValue}%";
                    break;

                case MatchingRule.IsEmpty:
                case MatchingRule.IsNotEmpty:
                    return string.Empty;
            }

            return matchingValue;
        }
    }
}
