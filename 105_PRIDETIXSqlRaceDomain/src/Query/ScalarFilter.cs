/*
 * Tests a session summary against one condition: a named item, a MatchingRule and a comparison
 * value kept as a string. The typed constructors turn their argument into that string, using the
 * invariant culture for double and DateFormat for DateTime, and they turn on case-insensitive
 * matching. IsMatch picks a matcher from the item name. Fixed names read summary properties, and
 * any other name is looked up among the session data items. Each matcher parses SpecifiedValue
 * when it runs and then applies Rule, so a value that does not parse either gives false or throws,
 * depending on the matcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Query
{
    public class ScalarFilter : IFilter
    {
        /// <summary>
        /// Only this constructor lets the caller choose case sensitivity. The long, double, bool
        /// and DateTime constructors all pass true, and the flag affects only the string and
        /// regular-expression rules.
        /// </summary>
        public ScalarFilter(string itemName, MatchingRule rule, string specifiedValue, bool ignoreCase)
        {
            Init(itemName, rule, specifiedValue, ignoreCase);
        }

        public ScalarFilter(string itemName, MatchingRule rule, long specifiedValue)
        {
            Init(itemName, rule, Convert.ToString(specifiedValue), true);
        }

        public ScalarFilter(string itemName, MatchingRule rule, double specifiedValue)
        {
            Init(itemName, rule, Convert.ToString(specifiedValue, CultureInfo.InvariantCulture), true);
        }

        public ScalarFilter(string itemName, MatchingRule rule, bool specifiedValue)
        {
            // Convert.ToString gives "True" or "False", which Convert.ToBoolean in MatchesBoolean
            // reads back.
            Init(itemName, rule, Convert.ToString(specifiedValue), true);
        }

        public ScalarFilter(string itemName, MatchingRule rule, DateTime specifiedValue)
        {
            // Formatting to DateFormat keeps only whole milliseconds. EqualTo therefore matches a
            // stored time only when that time has no ticks below one millisecond.
            Init(itemName, rule, specifiedValue.ToString(DateFormat, CultureInfo.InvariantCulture), true);
        }


        private void Init(string itemName, MatchingRule rule, string specifiedValue, bool ignoreCase)
        {
            this.ItemName        = itemName;
            this.Rule            = rule;
            this.SpecifiedValue  = specifiedValue;
            this.IgnoreCase      = ignoreCase;
        }

        public string ItemName { get; set; }

        public MatchingRule Rule { get; set; }

        /// <summary>
        /// Always held as a string; numeric and date rules parse it again on every match, so an
        /// unparsable value shows up only when a session is tested.
        /// </summary>
        public string SpecifiedValue { get; set; }

        [Obsolete("Combining of scalar filters is now handled by CompositeFilter. This property is not used and will be removed in a future release")]
        public CombineType CombineType { get; set; }

        public bool IgnoreCase { get; set; }

        /// <summary>
        /// Used both to write DateTime values and to parse SpecifiedValue back with ParseExact;
        /// text in any other layout never matches a date.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private Func<ISessionSummary, bool> GetMatcher(string item)
        {
            // The switch is case-sensitive, so a name such as "identifier" falls through to the
            // data-item lookup. SessionStartDateTime reads TimeOfRecording, and SessionGUID
            // compares the text of the key using the string rules.
            switch (item)
            {
                case "Identifier":
                    return arg => MatchesString(arg.Identifier);
                
                case "SessionType":
                    return arg => MatchesString(arg.SessionType);
                
                // LapCount compares the number of laps, not a stored value.
                case "LapCount":
                    return arg => MatchesLaps(arg.Laps);
                
                case "EndTime":
                    return arg => MatchesEndTime(arg.EndTime);

                case "FastestLap":
                    return arg => MatchesFastestLapTime(arg.FastestLapTime);

                case "SessionStartDateTime":
                    return arg => MatchesDateTime(arg.TimeOfRecording);
                
                case "State":
                    return arg => MatchesSessionState(arg.State);
                
                case "StartTime":
                    return arg => MatchesStartTime(arg.StartTime);

                case "SessionGUID":
                    return arg => MatchesString(arg.Key.ToString());

                default:
                    // This method group reads ItemName itself rather than the switch argument;
                    // IsMatch passes ItemName, so the two agree.
                    return MatchesSessionDataItem;
            }
        }

        private bool MatchesSessionState(SessionState state)
        {
            // Enum.Parse is case-sensitive and throws for text that names no state. Rule is not
            // consulted here, and the result is plain equality.
            var parsedState = (SessionState)Enum.Parse(typeof (SessionState), this.SpecifiedValue);

            return state == parsedState;
        }

        private bool MatchesFastestLapTime(long fastestLapTime)
        {
            long parsedValue;
            // Text that is not a whole number makes every rule false, NotEqualTo included; the
            // start-time and end-time matchers behave the same way.
            if (!long.TryParse(this.SpecifiedValue, out parsedValue))
            {
                return false;
            }

            switch (Rule)
            {
                // For numeric times, Contains acts as EqualTo and DoesNotContain acts as
                // NotEqualTo. Example: SpecifiedValue "90000" with LessThan matches a fastest lap
                // of 89999.
                case MatchingRule.Contains:
                case MatchingRule.EqualTo:
                    return parsedValue == fastestLapTime;
                case MatchingRule.DoesNotContain:
                case MatchingRule.NotEqualTo:
                    return parsedValue != fastestLapTime;
                case MatchingRule.LessThan:
                    return fastestLapTime < parsedValue;
                case MatchingRule.GreaterThan:
                    return fastestLapTime > parsedValue;
                case MatchingRule.LessThanOrEquals:
                    return fastestLapTime <= parsedValue;
                case MatchingRule.GreaterThanOrEquals:
                    return fastestLapTime >= parsedValue;
                default:
                    return false;
            }
        }

        private bool MatchesStartTime(long startTime)
        {
            long parsedValue;
            if (!long.TryParse(this.SpecifiedValue, out parsedValue))
            {
                return false;
            }

            switch (Rule)
            {
                case MatchingRule.Contains:
                case MatchingRule.EqualTo:
                    return parsedValue == startTime;
                case MatchingRule.DoesNotContain:
                case MatchingRule.NotEqualTo:
                    return parsedValue != startTime;
                case MatchingRule.LessThan:
                    return startTime < parsedValue;
                case MatchingRule.GreaterThan:
                    return startTime > parsedValue;
                case MatchingRule.LessThanOrEquals:
                    return startTime <= parsedValue;
                case MatchingRule.GreaterThanOrEquals:
                    return startTime >= parsedValue;
                default:
                    return false;
            }
        }

        private bool MatchesEndTime(long endTime)
        {
            long parsedValue;
            if (!long.TryParse(this.SpecifiedValue, out parsedValue))
            {
                return false;
            }

            switch (Rule)
            {
                case MatchingRule.Contains:
                case MatchingRule.EqualTo:
                    return parsedValue == endTime;
                case MatchingRule.DoesNotContain:
                case MatchingRule.NotEqualTo:
                    return parsedValue != endTime;
                case MatchingRule.LessThan:
                    return endTime < parsedValue;
                case MatchingRule.GreaterThan:
                    return endTime > parsedValue;
                case MatchingRule.LessThanOrEquals:
                    return endTime <= parsedValue;
                case MatchingRule.GreaterThanOrEquals:
                    return endTime >= parsedValue;
                default:
                    return false;
            }
        }

        private bool MatchesLaps(IEnumerable<Lap> laps)
        {
            int parsedValue;
            if (!int.TryParse(this.SpecifiedValue, out parsedValue))
            {
                return false;
            }

            switch (Rule)
            {
                case MatchingRule.Contains:
                case MatchingRule.EqualTo:
                    return parsedValue == laps.Count();
                case MatchingRule.DoesNotContain:
                case MatchingRule.NotEqualTo:
                    return parsedValue != laps.Count();
                case MatchingRule.LessThan:
                    return laps.Count() < parsedValue;
                case MatchingRule.GreaterThan:
                    return laps.CountIsGreaterThan(parsedValue);
                case MatchingRule.LessThanOrEquals:
                    return laps.Count() <= parsedValue;
                case MatchingRule.GreaterThanOrEquals:
                    // GreaterThanOrEquals n is asked as greater than n - 1. Example: the value "3"
                    // becomes greater than 2, so a session with 3 laps matches.
                    return laps.CountIsGreaterThan(parsedValue-1);
                default:
                    return false;
            }
        }


        private bool MatchesSessionDataItem(ISessionSummary sessionSummary)
        {
            // Items comes first; the fetch is tried only when Items is null and the summary is the
            // concrete SessionSummary type.
            var dataItems = sessionSummary.Items 
                            ?? (sessionSummary as SessionSummary)?.FetchSessionDataItems();

            if (dataItems == null)
            {
                return false;
            }

            // Names compare with exact, case-sensitive equality, and one matching item is enough.
            // A session with no item of that name returns false for every rule, NotEqualTo and
            // DoesNotContain included.
            return dataItems.Where(x => x.Name == ItemName).Any(ItemMatches);
        }

        internal bool ItemMatches(SessionDataItem dataItem)
        {
            // The item's declared type picks the comparison. Convert throws if the stored value
            // cannot become that type, and unknown types give false.
            switch (dataItem.ItemType)
            {
                case SessionItemType.Bool:
                    return MatchesBoolean(Convert.ToBoolean(dataItem.Value));
                case SessionItemType.DateTime:
                    return MatchesDateTime(Convert.ToDateTime(dataItem.Value));
                case SessionItemType.Double:
                    return MatchesDouble(Convert.ToDouble(dataItem.Value));
                case SessionItemType.Long:
                    return MatchesLong(Convert.ToInt64(dataItem.Value));
                case SessionItemType.String:
                    return MatchesString(Convert.ToString(dataItem.Value));
                default:
                    return false;
            }
        }

        private bool MatchesDouble(double value)
        {
            switch (Rule)
            {
                case MatchingRule.EqualTo:                    
                    // SpecifiedValue is parsed with the invariant culture, as the double
                    // constructor wrote it, so "1.5" means one and a half in any locale. Contains,
                    // IsEmpty and the other string-only rules give false.
                    return value.Equals(Convert.ToDouble(SpecifiedValue, CultureInfo.InvariantCulture));
                case MatchingRule.NotEqualTo:
                    return !value.Equals(Convert.ToDouble(SpecifiedValue, CultureInfo.InvariantCulture));
                case MatchingRule.LessThan:
                    return value < Convert.ToDouble(SpecifiedValue, CultureInfo.InvariantCulture);
                case MatchingRule.GreaterThan:
                    return value > Convert.ToDouble(SpecifiedValue, CultureInfo.InvariantCulture);
                case MatchingRule.LessThanOrEquals:
                    return value <= Convert.ToDouble(SpecifiedValue, CultureInfo.InvariantCulture);
                case MatchingRule.GreaterThanOrEquals:
                    return value >= Convert.ToDouble(SpecifiedValue, CultureInfo.InvariantCulture);
                default:
                    return false;
            }
        }

        private bool MatchesLong(long value)
        {
            switch (Rule)
            {
                case MatchingRule.EqualTo:                    
                    // Unlike the TryParse matchers, this one throws FormatException for a
                    // non-numeric SpecifiedValue instead of returning false.
                    return value.Equals(Convert.ToInt64(SpecifiedValue));
                case MatchingRule.NotEqualTo:
                    return !value.Equals(Convert.ToInt64(SpecifiedValue));
                case MatchingRule.LessThan:
                    return value < Convert.ToInt64(SpecifiedValue);
                case MatchingRule.GreaterThan:
                    return value > Convert.ToInt64(SpecifiedValue);
                case MatchingRule.LessThanOrEquals:
                    return value <= Convert.ToInt64(SpecifiedValue);
                case MatchingRule.GreaterThanOrEquals:
                    return value >= Convert.ToInt64(SpecifiedValue);
                default:
                    return false;
            }
        }

        private bool MatchesDateTime(DateTime value)
        {
            DateTime parsedValue;

            // Text that is not in DateFormat returns false for every rule instead of throwing.
            if (!DateTime.TryParseExact(SpecifiedValue, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedValue))
            {
                return false;
            }

            switch (Rule)
            {
                case MatchingRule.EqualTo:                    
                    return DateTime.Compare(value, parsedValue) == 0;
                case MatchingRule.NotEqualTo:
                    return DateTime.Compare(value, parsedValue) != 0;
                case MatchingRule.LessThan:
                    return DateTime.Compare(value, parsedValue) < 0;
                case MatchingRule.GreaterThan:
                    return DateTime.Compare(value, parsedValue) > 0;
                case MatchingRule.LessThanOrEquals:
                    return DateTime.Compare(value, parsedValue) <= 0;
                case MatchingRule.GreaterThanOrEquals:
                    return DateTime.Compare(value, parsedValue) >= 0;
                default:
                    return false;
            }
        }

        private bool MatchesBoolean(bool value)
        {
            switch (Rule)
            {
                case MatchingRule.EqualTo:                    
                    // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                    // FormatException for other text. Rules other than the two equality ones give
                    // false.
                    return value == Convert.ToBoolean(SpecifiedValue);
                case MatchingRule.NotEqualTo:
                    return value != Convert.ToBoolean(SpecifiedValue);
                default:
                    return false;
            }
        }


        internal bool MatchesString(string actual)
        {
            // A null actual works for IsEmpty, IsNotEmpty and the Compare-based rules, where null
            // sorts before any string. The Contains branches call methods on it and throw.
            switch (Rule)
            {
                case MatchingRule.Contains:
                    if (!IgnoreCase)
                    {
                        return actual.Contains(SpecifiedValue);
                    }
                    else
                    {
                        // Case is folded with ToLower on both sides. Example: actual "Race01" with
                        // value "RACE" matches when IgnoreCase is true.
                        return actual.ToLower().Contains(SpecifiedValue.ToLower());
                    }
                case MatchingRule.DoesNotContain:
                    if (!IgnoreCase)
                    {
                        return !actual.Contains(SpecifiedValue);
                    }
                    else
                    {
                        return !actual.ToLower().Contains(SpecifiedValue.ToLower());
                    }
                case MatchingRule.IsEmpty:
                    return string.IsNullOrEmpty(actual);
                case MatchingRule.IsNotEmpty:
                    return !string.IsNullOrEmpty(actual);
                case MatchingRule.EqualTo:
                    // string.Compare with the ignoreCase flag orders by the current culture.
                    // LessThan and the other range rules are therefore alphabetical, not numeric:
                    // "10" is less than "9".
                    return string.Compare(actual, SpecifiedValue, IgnoreCase) == 0;
                case MatchingRule.NotEqualTo:
                    return string.Compare(actual, SpecifiedValue, IgnoreCase) != 0;
                case MatchingRule.LessThan:
                    return string.Compare(actual, SpecifiedValue, IgnoreCase) < 0;
                case MatchingRule.GreaterThan:
                    return string.Compare(actual, SpecifiedValue, IgnoreCase) > 0;
                case MatchingRule.LessThanOrEquals:
                    return string.Compare(actual, SpecifiedValue, IgnoreCase) <= 0;
                case MatchingRule.GreaterThanOrEquals:
                    return string.Compare(actual, SpecifiedValue, IgnoreCase) >= 0;
                case MatchingRule.RegularExpression:
                    var regexOptions = IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
                    // SpecifiedValue is the pattern and the match is unanchored, so "ab" matches
                    // "xaby" unless the pattern adds ^ or $.
                    return Regex.IsMatch(actual, SpecifiedValue, regexOptions);
                default:
                    return false;
            }
        }

        public bool IsMatch(ISessionSummary sessionSummary)
        {
            // The matcher is rebuilt on every call, so a change to ItemName or Rule after
            // construction takes effect on the next test.
            var matcher = GetMatcher(this.ItemName);
            return matcher(sessionSummary);
        }

        /// <summary>
        /// The obsolete CombineType is left out of this text.
        /// </summary>
        public override string ToString() => $"ItemName: {this.ItemName}, Rule: {this.Rule}, SpecifiedValue: {this.SpecifiedValue}, IgnoreCase: {this.IgnoreCase}";
    }
}
