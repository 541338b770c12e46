/*
 * Public entry point that sets up the local caches, and sets up a recorder database from a data
 * source and a connection string.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

#pragma warning disable CS1591

namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    public interface ILocalSessionCacheMigrationsProvider
    {
        void InitalizeLocalCaches();

        void InitializeRecorderDatabase(string dataSource, string connectionString);
    }
}
