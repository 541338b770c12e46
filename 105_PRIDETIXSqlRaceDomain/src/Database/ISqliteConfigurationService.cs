/*
 * Declares SQLite connection handling: recorder connections, the session indexing cache
 * connection, deleting a session by connection string with a bool result, and shutdown.
 */
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Database
{
    internal interface ISqliteConfigurationService
    {
        IEnumerable<DatabaseConnection> GetSqliteRecordersConnection();
        DatabaseConnection GetSqliteSessionIndexingCacheConnection();
        bool DeleteSqliteSession(string connectionString);
        void ShutdownSqlite();
    }
}
