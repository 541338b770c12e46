using System;
using System.IO;
using PRIDETIX.SqlRace.Common.Adapters;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// Builds the map of a "&lt;guid&gt;.bin" folder; a folder name that is no guid gets Guid.Empty.
    /// </summary>
    internal class RootPathFolderMapFactory : IRootPathFolderMapFactory
    {
        public RootPathFolderMap BuildRootPathFolderMap(IDirectoryInfoAdapter rootPathDirectoryInfo, bool local)
        {
            Guid.TryParse(Path.GetFileNameWithoutExtension(rootPathDirectoryInfo.FullName.TrimEnd('\\', '/')), out var pathGuid);
            return new RootPathFolderMap(rootPathDirectoryInfo, pathGuid, local);
        }
    }
}
