/*
 * Tests a session summary against one rule and folds the outcome into a running result. The
 * constructor picks a matcher from itemName: Identifier and SessionType test those properties
 * directly, and any other name searches the summary's Items. MatchesString applies the rule to a
 * single string. IsMatch combines the matcher's answer with the result of earlier criteria using
 * AND or OR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.Query
{
    internal class MatchCriterion
    {
        private readonly string itemName;
        private readonly MatchingRule rule;
        private readonly string specified;
        private readonly CombineType combineType;
        private readonly bool ignoreCase;
        private Func<SessionSummary, bool> matcher;

        internal MatchCriterion(string itemName, MatchingRule rule, string specified, CombineType combineType, bool ignoreCase)
        {
            this.itemName = itemName;
            this.rule = rule;
            this.specified = specified;
            this.combineType = combineType;
            this.ignoreCase = ignoreCase;
            matcher = GetMatcher(itemName);
        }

        private Func<SessionSummary, bool> GetMatcher(string item)
        {
            switch (item)
            {
                case "Identifier":
                    return arg => MatchesString(arg.Identifier);
                case "SessionType":
                    return arg => MatchesString(arg.SessionType);
            }

            // Any name other than the two above is treated as the name of a data item.
            return arg => MatchesItem(arg.Items);
        }

        private bool MatchesItem(IEnumerable<SessionDataItem> items)
        {
            // Only items with that exact, case-sensitive name and a string value are tested. The
            // criterion matches if any one of them matches, and fails when there are none.
            return items
                .Where(x => x.Name == itemName && x.Value is string)
                .Any(x => MatchesString((string)(x).Value));
        }

        /// <summary>
        /// Contains, DoesNotContain and RegularExpression need a non-null actual, and IsEmpty and
        /// IsNotEmpty ignore specified. The comparison rules use culture-sensitive string.Compare,
        /// so with ignoreCase true, EqualTo matches "abc" against "ABC" because Compare returns 0.
        /// </summary>
        internal bool MatchesString(string actual)
        {
            switch (rule)
            {
                case MatchingRule.Contains:
                    if (ignoreCase == false)
                    {
                        return actual.Contains(specified);
                    }
                    else
                    {
                        // Case is ignored by lowering both strings before the substring test.
                        return actual.ToLower().Contains(specified.ToLower());
                    }
                case MatchingRule.DoesNotContain:
                    if (ignoreCase == false)
                    {
                        return !actual.Contains(specified);
                    }
                    else
                    {
                        return !actual.ToLower().Contains(specified.ToLower());
                    }
                case MatchingRule.IsEmpty:
                    return string.IsNullOrEmpty(actual);
                case MatchingRule.IsNotEmpty:
                    return !string.IsNullOrEmpty(actual);
                case MatchingRule.EqualTo:
                    return string.Compare(actual, specified, ignoreCase) == 0;
                case MatchingRule.NotEqualTo:
                    return string.Compare(actual, specified, ignoreCase) != 0;
                case MatchingRule.LessThan:
                    return string.Compare(actual, specified, ignoreCase) < 0;
                case MatchingRule.GreaterThan:
                    return string.Compare(actual, specified, ignoreCase) > 0;
                case MatchingRule.LessThanOrEquals:
                    return string.Compare(actual, specified, ignoreCase) <= 0;
                case MatchingRule.GreaterThanOrEquals:
                    return string.Compare(actual, specified, ignoreCase) >= 0;
                case MatchingRule.RegularExpression:
                    RegexOptions options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
                    return Regex.IsMatch(actual, specified, options);
           }
            // A rule not handled above never matches.
            return false;
        }

        /// <summary>
        /// With AND, a false result skips the matcher and stays false; with OR, a true result skips
        /// the matcher and stays true.
        /// </summary>
        public bool IsMatch(bool result, SessionSummary sessionSummary)
        {
            return combineType == CombineType.AND ?
                                    result && matcher(sessionSummary) :
                                    result || matcher(sessionSummary);
        }
    }
}
