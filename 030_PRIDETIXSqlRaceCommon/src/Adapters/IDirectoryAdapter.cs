/*
 * Contract for directory operations: create, delete, test existence, enumerate entries and
 * classify network paths, so callers depend on an interface rather than on static file-system
 * calls.
 */
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
	internal interface IDirectoryAdapter
    {
        IDirectoryInfoAdapter CreateDirectory(string path, int timeoutMilliseconds = 0);
        void Delete(string path, bool recursive);
        IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption);
        IEnumerable<string> EnumerateFiles(string path);
        IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption);
        bool Exists(string path);
        bool IsNetworkPath(string path);
        /// <summary>
        /// Extensions is a params array, so any number can be passed; unlike the other enumeration
        /// methods, results are FileInfo objects rather than path strings.
        /// </summary>
        IEnumerable<FileInfo> EnumerateFilesByExtension(string path, SearchOption searchOption, params string[] extensions);
		void CreateHiddenDirectory(string path);
    }
}
