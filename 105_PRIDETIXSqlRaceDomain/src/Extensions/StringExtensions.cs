/*
 * String helpers for stripping whitespace, truncating, and parsing through a type converter.
 */
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Domain.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Removes the listed whitespace and line-break characters everywhere, not just at the ends, by
    /// compacting a copy of the characters in place. The write index never passes the read index,
    /// so no unread character is overwritten. Example: " a\tb " gives "ab".
    /// </summary>
    public static string TrimAllWithInplaceCharArray(this string str)
    {
        var len = str.Length;
        var src = str.ToCharArray();
        int dstIdx = 0;

        for (int i = 0; i < len; i++)
        {
            var ch = src[i];
            switch (ch)
            {
                case '\u0020':
                case '\u00A0':
                case '\u1680':
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2007':
                case '\u2008':
                case '\u2009':
                case '\u200A':
                case '\u202F':
                case '\u205F':
                case '\u3000':
                case '\u2028':
                case '\u2029':
                case '\u0009':
                case '\u000A':
                case '\u000B':
                case '\u000C':
                case '\u000D':
                case '\u0085':
                    continue;
                default:
                    src[dstIdx++] = ch;
                    break;
            }
        }
        return new string(src, 0, dstIdx);
    }

    public static string Truncate(this string value, int maxLength)
    {
        // Null and empty strings come back unchanged. maxLength must not be negative, or the range
        // slice throws.
        if (string.IsNullOrEmpty(value)) return value;
        return value.Length <= maxLength ? value : value[..maxLength];
    }

    /// <summary>
    /// Uses the TypeDescriptor converter for T with the invariant culture. Any exception, including
    /// an unsupported type or bad text, gives false and leaves value as its default.
    /// </summary>
    public static bool TryParse<T>(this string inValue, out T value)
    {
        value = default(T);
        try
        {
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            value = (T)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, inValue);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
