/*
 * Returns the first or, with reverse set, the last number-like match in a string, or an empty
 * string when there is none; matches right after a word character are skipped.
 */
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    public class NumberFinder
        : IFindTokens
    {
        private const string NumberPattern = @"(?<!\w)([-0-9]+(?:\.[0-9]*)?)";

        public string Find(bool reverse, string text)
        {
            var matches = Regex.Matches(text, NumberPattern);
            if (matches.Count > 0)
            {
                var index = reverse ? matches.Count - 1 : 0;
                return matches[index].Value;
            }
            return string.Empty;
        }
    }
}
