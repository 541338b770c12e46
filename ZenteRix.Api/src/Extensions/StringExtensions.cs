using System.Globalization;
using System.Linq;

namespace ZenteRix.Api.Extensions
{
    /// <summary>
    /// Conversions of text read from keys, settings and names.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text as an integer (invariant culture), or <paramref name="defaultValue"/> when it is not one.
        /// </summary>
        public static int ToInt(this string text, int defaultValue)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// The text without its white-space characters.
        /// </summary>
        public static string RemoveWhitespace(this string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
    }
}
