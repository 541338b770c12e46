/*
 * Builds a RootPathFolderMap from a root directory, with a flag for local roots.
 */
using PRIDETIX.SqlRace.Common.Adapters;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal interface IRootPathFolderMapFactory
    {
        RootPathFolderMap BuildRootPathFolderMap(IDirectoryInfoAdapter rootPathDirectoryInfo, bool local);
    }
}
