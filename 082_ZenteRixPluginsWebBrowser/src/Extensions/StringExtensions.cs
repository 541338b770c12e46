using System;

namespace ZenteRix.Plugins.WebBrowser.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Replaces only the first occurrence of <paramref name="oldValue"/>; the text is returned unchanged when it
        /// does not occur.
        /// </summary>
        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            int index = text.IndexOf(oldValue, StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }

            return text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
        }
    }
}
