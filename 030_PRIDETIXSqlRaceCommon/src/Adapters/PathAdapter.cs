/*
 * Wraps System.IO.Path calls and adds path helpers: a relative path computed by the Windows shell,
 * temporary names, case-insensitive equality after normalizing trailing backslashes, and removal
 * of leading dot segments.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal class PathAdapter : IPathAdapter
    {
        public string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string GetFileNameWithoutExtension(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Both ends are treated as directories, and the result is written into a 1024-character
        /// buffer. From C:\a\b to C:\a\c gives ..\c. When no relative path exists, for example
        /// across drives, toFolder comes back unchanged.
        /// </summary>
        public string GetRelativePath(string fromFolder, string toFolder)
        {
            var sb = new StringBuilder(1024);

            if (NativeMethods.PathRelativePathTo(sb, fromFolder, FileAttributes.Directory, toFolder, FileAttributes.Directory))
            {
                return sb.ToString();
            }

            return toFolder;
        }

        /// <summary>
        /// Only builds a name, a GUID followed by .tmp; unlike Path.GetTempFileName, no file is
        /// created and no folder is included.
        /// </summary>
        public string GetTempFileName()
        {
            return string.Format("{0}.tmp", Guid.NewGuid());
        }

        public bool PathsAreEquals(string path1, string path2)
        {
            // Adding the trailing backslash first makes C:\Data and c:\DATA\ compare equal.
            string path1FullPath = Path.GetFullPath(IncludeTrailingBackslashInPath(path1));
            string path2FullPath = Path.GetFullPath(IncludeTrailingBackslashInPath(path2));

            return string.Equals(path1FullPath, path2FullPath, StringComparison.OrdinalIgnoreCase);
        }

        public string[] SplitRelativePath(string folderPath)
        {
            // Leading . and .. entries are dropped: ..\..\x\y gives x and y, and .\.. gives an
            // empty array. Dots after the first real name are kept.
            string[] allFolders = folderPath.Split(Path.DirectorySeparatorChar);

            int firstEntryWhichIsNotRelativePathDot = Array.FindIndex(allFolders, f => f != "." && f != "..");

            if (firstEntryWhichIsNotRelativePathDot < 0)
            {
                return new string[0];
            }

            if (firstEntryWhichIsNotRelativePathDot > 0)
            {
                var entriesToRetain = new string[allFolders.Length - firstEntryWhichIsNotRelativePathDot];
                Array.Copy(allFolders, firstEntryWhichIsNotRelativePathDot, entriesToRetain, 0, entriesToRetain.Length);
                return entriesToRetain;
            }

            return allFolders;
        }

        public string IncludeTrailingBackslashInPath(string aPath)
        {
            // The check ignores trailing whitespace, but the result keeps it; only a backslash
            // counts, not a forward slash.
            return !aPath.Trim().EndsWith(@"\", StringComparison.Ordinal) == true ? aPath + @"\" : aPath;
        }

        private static class NativeMethods
        {
            [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
            public static extern bool PathRelativePathTo([Out] StringBuilder pszPath, [In] string pszFrom, [In] FileAttributes dwAttrFrom, [In] string pszTo, [In] FileAttributes dwAttrTo);
        }
    }
}
