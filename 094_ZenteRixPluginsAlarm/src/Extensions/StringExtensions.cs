namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class StringExtensions
{
    /// <summary>
    /// Replaces only the first occurrence of <paramref name="search"/>; the text comes back unchanged
    /// when it does not occur.
    /// </summary>
    internal static string ReplaceFirst(this string text, string search, string replacement)
    {
        int index = text.IndexOf(search, StringComparison.Ordinal);
        if (index < 0)
        {
            return text;
        }

        return text.Substring(0, index) + replacement + text.Substring(index + search.Length);
    }
}
