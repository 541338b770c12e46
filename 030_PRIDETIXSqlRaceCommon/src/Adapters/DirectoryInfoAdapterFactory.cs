/*
 * Declares a directory wrapper that reports its full path and enumerates subdirectories and files,
 * plus a factory that builds such wrappers from a path string or an existing DirectoryInfo.
 */
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
	internal interface IDirectoryInfoAdapter
    {
        string FullName { get; }

        /// <summary>
        /// Subdirectories come back wrapped in the same interface, so a caller can walk a tree
        /// without handling DirectoryInfo directly.
        /// </summary>
        IEnumerable<IDirectoryInfoAdapter> EnumerateDirectories(string searchPattern, SearchOption searchOption);
        IEnumerable<string> EnumerateFiles(string fileName, SearchOption searchOption);
    }

    internal interface IDirectoryInfoFactory
    {
        IDirectoryInfoAdapter BuildDirectoryInfo(string path);
        IDirectoryInfoAdapter BuildDirectoryInfo(DirectoryInfo directoryInfo);
    }
}
