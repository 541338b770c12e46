/*
 * Removes a single trailing "f" or "F", so "1.5f" becomes "1.5". Null, empty and strings without
 * that ending come back unchanged.
 */
using System;

namespace ZenteRix.Plugins.GoTo.Extensions;

internal static class StringExtensions
{
    public static string RemoveFFromEnd(this string value)
    {
        if (string.IsNullOrEmpty(value)) 
            return value;

        if (!value.EndsWith("f", StringComparison.OrdinalIgnoreCase)) 
            return value;

        return value[..^1];
    }
}
