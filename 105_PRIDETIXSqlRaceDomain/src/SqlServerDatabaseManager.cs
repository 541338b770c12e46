using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>A database manager for SQL Server databases: the work is done by DatabaseAdministration.</summary>
    public class SqlServerDatabaseManager : IDatabaseManager
    {
        /// <summary>
        /// Each member passes its arguments to DatabaseAdministration unchanged and returns its
        /// result as is.
        /// </summary>
        public string BackupDatabase(string masterConnectionString, string databaseName, string backupLocation, DateTime backupDate)
        {
            return DatabaseAdministration.BackupDatabase(masterConnectionString, databaseName, backupLocation, backupDate);
        }

        /// <summary>
        /// The counters go by ref so the counts DatabaseAdministration writes reach the caller's
        /// variables.
        /// </summary>
        public void DefragmentDatabaseIndexes(string connectionString, ref int rebuilt, ref int reorganised, ref int updated)
        {
            DatabaseAdministration.DefragmentDatabaseIndexes(connectionString, ref rebuilt, ref reorganised, ref updated);
        }

        public void RestoreDatabase(string masterConnectionString, string databaseName, string backupPath)
        {
            DatabaseAdministration.RestoreDatabase(masterConnectionString, databaseName, backupPath);
        }

        public bool IsDatabaseReadonly(string connectionString)
        {
            return DatabaseAdministration.IsDatabaseReadonly(connectionString);
        }
    }
}
