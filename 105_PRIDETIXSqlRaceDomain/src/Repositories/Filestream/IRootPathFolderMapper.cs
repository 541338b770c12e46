/*
 * Public, disposable hook for registering extra root paths with the folder mapper.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

#pragma warning disable CS1591

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{

    public interface IRootPathFolderMapper : IDisposable
    {
        void AddRootPath(string additionalRootPath);
    }
}
