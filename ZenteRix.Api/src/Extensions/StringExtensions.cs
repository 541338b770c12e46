using System.Globalization;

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
    }
}
