/*
 * Builds directory wrappers from a path or a DirectoryInfo, passing itself in so each wrapper can
 * wrap its subfolders the same way.
 */
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal class DirectoryInfoFactory : IDirectoryInfoFactory
    {
        public IDirectoryInfoAdapter BuildDirectoryInfo(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            return BuildDirectoryInfo(directoryInfo);
        }

        public IDirectoryInfoAdapter BuildDirectoryInfo(DirectoryInfo directoryInfo)
        {
            return new DirectoryInfoAdapter(directoryInfo, this); 
        }
    }
}
