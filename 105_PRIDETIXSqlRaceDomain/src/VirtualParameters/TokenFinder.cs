/*
 * Returns the first or, with reverse set, the last $-prefixed name in a string, or an empty string
 * when there is none.
 */
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal sealed class TokenFinder
        : IFindTokens
    {
        /// <summary>
        /// A name counts only when a listed delimiter follows it, so "$a" at the very end of the
        /// text is not found.
        /// </summary>
        private const string TokenPattern = @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])";
        private const string NumberPattern = @"[-0-9]+(?:\.[0-9]*)?";

        public string Find(bool reverse, string text)
        {
            var matches = Regex.Matches(text, TokenPattern);
            if (matches.Count <= 0)
            {
                return string.Empty;
            }
            var index = reverse ? matches.Count - 1 : 0;
            return matches[index].Value;
        }
    }
}
