using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>A database manager for SQLite databases.</summary>
    public class SqliteDatabaseManager : IDatabaseManager
    {
        /// <summary>Backs up a database with the specified name and returns its path.</summary>
        /// <param name="masterConnectionString">The connection string to the database server</param>
        /// <param name="databaseName">The name of the database to backup</param>
        /// <param name="backupLocation">The path to backup the database to</param>
        /// <param name="backupDate">The date time of the backup</param>
        /// <returns>The path of the database backup</returns>
        public string BackupDatabase(string masterConnectionString, string databaseName, string backupLocation, DateTime backupDate)
        {
            // Performs no backup and returns an empty path.
            return "";
        }

        /// <summary>Restores a database backup to an existing database.</summary>
        /// <param name="masterConnectionString">The connection string to the database server</param>
        /// <param name="databaseName">The name of the database to overwrite</param>
        /// <param name="backupPath">The path of the database backup</param>
        public void RestoreDatabase(string masterConnectionString, string databaseName, string backupPath)
        {

        }

        /// <summary>Checks if the specified database is readonly.</summary>
        /// <param name="connectionString">The connection string to the database</param>
        /// <returns></returns>
        public bool IsDatabaseReadonly(string connectionString)
        {
            // Always reports writable without inspecting the connection string.
            return false;
        }

        /// <summary>Defragment database indexes by rebuilding or reorganising their pages.</summary>
        /// <param name="connectionString">The connection string to the database</param>
        /// <returns></returns>
        public void DefragmentDatabaseIndexes(string connectionString, ref int rebuilt, ref int reorganised,
                                              ref int updated)
        {

        }
    }
}
