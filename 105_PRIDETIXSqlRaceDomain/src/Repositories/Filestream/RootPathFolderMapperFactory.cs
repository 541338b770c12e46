/*
 * Resolves the IRootPathFolderMapperInternal registration from the service locator and returns it
 * as an IRootPathFolderMapper.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
  public static class RootPathFolderMapperFactory
  {
    public static IRootPathFolderMapper CreateRootPathFolderMapper()
    {
      return PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl.ServiceLocator.GetInstance<IRootPathFolderMapperInternal>();
    }
  }
}
