/*
 * Turns the values of parameters whose units equal the condition string into a dd/MM/yy HH:mm
 * date, and blanks their units. An item qualifies when its DisplayUnits equal conditionFormat. Its
 * Identifier is then kept in paramsSet, so later calls treat that identifier as matching even if
 * its units change.
 */
using ZenteRix.Plugins.NumericDisplay.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{

    class DateTimeFormatterFilter
    {

        private readonly string replaceFormat;
        private readonly Regex replaceRegex;
        private readonly string conditionFormat;
        private readonly HashSet<string> paramsSet;

        public DateTimeFormatterFilter(string conditionFormat)
        {
            this.conditionFormat = conditionFormat;
            paramsSet = new HashSet<string>();
            // Example "10523 1430": the d group first takes "10", the match fails, and it
            // backtracks to "1". That gives "1/05/23 14:30", which parses as day 1 and is written
            // back as "01/05/23 14:30". The "." matches any single separator character.
            replaceRegex = new Regex(@"(?<d>\d{1,2})(?<m>\d\d)(?<y>\d\d).(?<h>\d\d)(?<M>\d\d)", RegexOptions.Compiled);
            replaceFormat = "${d}/${m}/${y} ${h}:${M}";
        }


        public string UnitsFor(StructHelper.ParameterDisplayItem displayItem)
        {
            var testIdentifier = TestAndSetIdentifier(displayItem);
            if (testIdentifier)
                return string.Empty;
            else
                return displayItem.DisplayUnits;
        }

        public bool IsFilterApplying(string originalUnit)
        {
            return originalUnit == conditionFormat;
        }

        public bool TestAndSetIdentifier(StructHelper.ParameterDisplayItem displayItem)
        {

            var id = displayItem.Identifier;
            if (!paramsSet.Contains(id) && IsFilterApplying(displayItem.DisplayUnits))
            {
                paramsSet.Add(id);
            }
            return paramsSet.Contains(id);
        }

        public string ValueFor(StructHelper.ParameterDisplayItem displayItem, string originalValue)
        {
            DateTime dateTime;
            // An item that does not qualify, or a value that does not reshape into a date that
            // parses, is returned unchanged.
            if (TestAndSetIdentifier(displayItem) &&
                DateTime.TryParseExact(replaceRegex.Replace(originalValue, replaceFormat), new[] { "d/MM/yy HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                return dateTime.ToString("dd/MM/yy HH:mm");
            else
                return originalValue;
        }
    }
}
