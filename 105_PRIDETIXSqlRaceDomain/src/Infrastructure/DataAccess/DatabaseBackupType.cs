/*
 * Distinguishes full from incremental database backups; Full is first, so it is the default value
 * 0.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    enum DatabaseBackupType
    {
        Full,
        Incremental
    }
}
