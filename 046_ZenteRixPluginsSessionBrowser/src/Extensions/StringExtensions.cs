/*
 * Splits a path at its last backslash into directory and file name.
 */
using System;

namespace ZenteRix.Plugins.SessionBrowser.Extensions
{
    internal static class StringExtensions
    {
        public static void GetDirectoryAndFileName(this string path, out string directoryName, out string fileName)
        { 
            var directoryEndIndex = path.LastIndexOf("\\", StringComparison.Ordinal);

            // Index -1 (no backslash) or 0 yields two empty strings; "C:\a\b.txt" gives "C:\a" and
            // "b.txt".
            if (directoryEndIndex > 0)
            {
                fileName = path.Substring(directoryEndIndex + 1);
                directoryName = path.Substring(0, directoryEndIndex);
                
            }
            else
                directoryName = fileName = string.Empty;
        }
    }
}
