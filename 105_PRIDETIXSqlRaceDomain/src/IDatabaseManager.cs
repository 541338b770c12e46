using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Maintenance operations on telemetry databases: backup, restore, index defragmentation and
    /// the read-only check.
    /// </summary>
    public interface IDatabaseManager
    {
        #region Methods

        /// <summary>
        /// This method will backup a database and the default location will be used if none is specified.
        /// </summary>
        /// <param name="masterConnectionString"> Master connection string</param>
        /// <param name="databaseName">The database to backup</param>
        /// <param name="backupLocation"> The customer descired location for the backup file.</param>
        /// <param name="backupDate">The date of the backup.</param>
        /// <returns>The path of the backup file.</returns>
        string BackupDatabase(string masterConnectionString, string databaseName, string backupLocation, DateTime backupDate);

        /// <summary>
        /// Reindex the indexes on the database defined by the connectionString.
        /// </summary>
        /// <param name="connectionString">The connection string that defines the database to reindex.</param>
        /// <param name="rebuilt">Out the number for indexes rebuilt.</param>
        /// <param name="reorganised">Out the number for indexes reorganised.</param>
        /// <param name="updated">Out the number for indexes statistics updated.</param>
        void DefragmentDatabaseIndexes(string connectionString, ref int rebuilt, ref int reorganised, ref int updated);

        /// <summary>
        /// This method will restore a backup of telemetry to the supplied database. Please ensure that the user has the correct privileges.
        /// </summary>
        /// <param name="masterConnectionString">Master connection string</param>
        /// <param name="databaseName">The name of the database to restore to.</param>
        /// <param name="backupPath">The telemetry backup file path.</param>
        void RestoreDatabase(string masterConnectionString, string databaseName, string backupPath);

        /// <summary>
        /// Determines whether the specified database is readonly.
        /// </summary>
        /// <param name="connectionString">The connectionString to the database in question</param>
        /// <returns><c>true</c> if [is database readolny] [the specified database name]; otherwise, <c>false</c>.</returns>
        bool IsDatabaseReadonly(string connectionString);

        #endregion Methods
    }
}
