/*
 * Wraps one DirectoryInfo, returning subfolders as further wrappers built by the shared factory
 * and files as full path strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal sealed class DirectoryInfoAdapter : IDirectoryInfoAdapter
    {
        #region readonly variables
        private readonly DirectoryInfo directoryInfo;
        private readonly IDirectoryInfoFactory directoryInfoFactory; 
        #endregion

        public DirectoryInfoAdapter(DirectoryInfo directoryInfo, IDirectoryInfoFactory directoryInfoFactory)
        {
            this.directoryInfo = directoryInfo;
            this.directoryInfoFactory = directoryInfoFactory;
        }

        public string FullName
        {
            get { return directoryInfo.FullName; }
        }

        /// <summary>
        /// Lazy: the folder is not read until the caller iterates, and each match is wrapped only
        /// when it is reached. The search pattern and option behave as in
        /// DirectoryInfo.EnumerateDirectories.
        /// </summary>
        public IEnumerable<IDirectoryInfoAdapter> EnumerateDirectories(string searchPattern, SearchOption searchOption)
        {
            IEnumerable<IDirectoryInfoAdapter> list =
                from directory in directoryInfo.EnumerateDirectories(searchPattern, searchOption)
                select directoryInfoFactory.BuildDirectoryInfo(directory);
            
            foreach (IDirectoryInfoAdapter dir in list)
            {
                yield return dir;
            }
        }

        /// <summary>
        /// fileName is used as a search pattern, so wildcards work; the result holds full paths.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string fileName, SearchOption searchOption)
        {
            return directoryInfo.EnumerateFiles(fileName, searchOption).Select(x => x.FullName);
        }
    }
}
