namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;

    using PRIDETIX.SqlRace.Domain.Infrastructure.Licensing;
    using PRIDETIX.SqlRace.Domain.Repositories;

    /// <summary>
    /// Provides database management facilities as a helper class
    /// </summary>
    internal static class DatabaseAdministration
    {
        /// <summary>
        /// Backups up the database
        /// </summary>
        /// <param name="masterConnectionString">
        /// The master connection string.
        /// </param>
        /// <param name="databaseName">
        /// The database name.
        /// </param>
        /// <param name="backupLocation">
        /// The backup location.
        /// </param>
        /// <param name="backupDate">
        /// The backup date.
        /// </param>
        /// <returns>
        /// The backup destination location
        /// </returns>
        public static string BackupDatabase(string masterConnectionString, string databaseName, string backupLocation, DateTime backupDate)
        {
            // The name and file carry the time to the minute, and the file also carries a unique
            // suffix, so each backup has its own file. NOINIT appends rather than overwrites.
            var backupName = $"{databaseName}_{backupDate.ToString("yyyyMMddHHmm")}_FULL";
            var backupFilename = $"{backupLocation}\\SQLRACE_{backupDate.ToString("yyyyMMddHHmm")}_{Guid.NewGuid():N}_FULL.BAK";

            using (var dataHelper = new DataHelper(masterConnectionString))
            {
                dataHelper.Command.CommandType = CommandType.Text;

                // Zero means no timeout, because backup and restore time grows with database size.
                dataHelper.CommandTimeout = 0;

                dataHelper.AddParameter("@databaseName", ParameterDirection.Input, SqlDbType.NVarChar, databaseName);
                dataHelper.AddParameter("@backupFilename", ParameterDirection.Input, SqlDbType.NVarChar, backupFilename);
                dataHelper.AddParameter("@backupName", ParameterDirection.Input, SqlDbType.NVarChar, backupName);

                var commandString =
                    "BACKUP DATABASE @databaseName \r\nTO DISK = @backupFilename \r\nWITH NOFORMAT, NOINIT,  \r\nNAME = @backupName, SKIP, NOREWIND, NOUNLOAD,  STATS = 10";
                dataHelper.ExecuteNonQuery(commandString);
            }

            // The returned path is upper-cased and can differ in case from the path passed to SQL
            // Server.
            return backupFilename.ToUpper();
        }

        /// <summary>
        /// Restores the database
        /// </summary>
        /// <param name="masterConnectionString">
        /// The master connection string.
        /// </param>
        /// <param name="databaseName">
        /// The database name.
        /// </param>
        /// <param name="backupPath">
        /// The backup path.
        /// </param>
        public static void RestoreDatabase(string masterConnectionString, string databaseName, string backupPath)
        {
            KillDatabaseUsers(masterConnectionString, databaseName);

            try
            {
                using (var dataHelper = new DataHelper(masterConnectionString))
                {
                    dataHelper.Command.CommandType = CommandType.Text;

                    dataHelper.CommandTimeout = 0;

                    dataHelper.AddParameter("@databaseName", ParameterDirection.Input, SqlDbType.NVarChar, databaseName);
                    dataHelper.AddParameter("@backupPath", ParameterDirection.Input, SqlDbType.NVarChar, backupPath);

                    var restoreCommand =
                        "RESTORE DATABASE @databaseName \r\nFROM  DISK = @backupPath \r\nWITH  REPLACE, FILE = 1,  NOUNLOAD,  STATS = 10";

                    dataHelper.ExecuteNonQuery(restoreCommand);
                }
            }
            catch (Exception ex)
            {
                // restore database back to multi user
                RestoreDatabaseMultiUsers(masterConnectionString, databaseName);

                ReestablishConnectionToDatabase(masterConnectionString, databaseName);

                // throw ex resets the stack trace to this line.
                throw ex;
            }

            // After a successful restore, multi user is not set here.
            ReestablishConnectionToDatabase(masterConnectionString, databaseName);
        }

        /// <summary>
        /// Runs defrag of the indexes in the database
        /// </summary>
        /// <param name="connectionString">
        /// The connection string
        /// </param>
        /// <param name="rebuilt">
        /// The rebuilt statistics
        /// </param>
        /// <param name="reorganised">
        /// The reorganised statistics
        /// </param>
        /// <param name="updated">
        /// The updated statistics
        /// </param>
        public static void DefragmentDatabaseIndexes(string connectionString, ref int rebuilt, ref int reorganised, ref int updated)
        {
            // The thresholds are passed to the procedure, and the three counts are returned
            // through output parameters.
            using (var dataHelper = new DataHelper(connectionString))
            {
                dataHelper.CommandTimeout = 0;

                var rebuildOutput = dataHelper.AddParameter("pRebuildCount", ParameterDirection.Output, SqlDbType.Int, 32);
                var reorganiseOutput = dataHelper.AddParameter("pReorganiseCount", ParameterDirection.Output, SqlDbType.Int, 32);
                var updateOutput = dataHelper.AddParameter("pStatisticsCount", ParameterDirection.Output, SqlDbType.Int, 32);
                dataHelper.AddParameter("pOnlineDefragThreshold", ParameterDirection.Input, SqlDbType.Float, 10.0);
                dataHelper.AddParameter("pOfflineDefragThreshold", ParameterDirection.Input, SqlDbType.Float, 30.0);
                dataHelper.AddParameter("pUpdateStatsThreshold", ParameterDirection.Input, SqlDbType.Int, 7);

                dataHelper.ExecuteNonQuery("prc_DefragIndexes");

                rebuilt = Convert.ToInt32(rebuildOutput.Value);
                reorganised = Convert.ToInt32(reorganiseOutput.Value);
                updated = Convert.ToInt32(updateOutput.Value);
            }
        }

        /// <summary>
        /// Opens and queries the database once. A SqlException here is logged and swallowed,
        /// because connections from before the restore can fail on first use.
        /// </summary>
        private static void ReestablishConnectionToDatabase(string masterConnectionString, string databaseName)
        {
            var databaseConnectionStringBuilder = new SqlConnectionStringBuilder(masterConnectionString)
                                                  {
                                                      InitialCatalog
                                                          =
                                                          databaseName
                                                  };

            try
            {
                IsDatabaseReadonly(databaseConnectionStringBuilder.ConnectionString);
            }
            catch (SqlException ex)
            {
                Debug.WriteLine($"Expected exception while re-establishing database connection: {ex}");
            }
        }

        private static void KillDatabaseUsers(string masterConnectionString, string databaseName)
        {
            using (var dataHelper = new DataHelper(masterConnectionString))
            {
                dataHelper.Command.CommandType = CommandType.Text;

                dataHelper.CommandTimeout = 0;

                dataHelper.AddParameter("@databaseName", ParameterDirection.Input, SqlDbType.NVarChar, databaseName);

                // The name is quoted with QUOTENAME inside dynamic SQL because ALTER DATABASE
                // takes no parameters. The IF guards against a missing database.
                var commandString =
                    "if exists(select * from sys.databases where name = @databaseName)\r\nbegin\r\ndeclare @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@databaseName) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE';\r\nexec sp_executesql @sql;\r\nend";

                dataHelper.ExecuteNonQuery(commandString);
            }
        }

        private static void RestoreDatabaseMultiUsers(string masterConnectionString, string databaseName)
        {
            using (var dataHelper = new DataHelper(masterConnectionString))
            {
                dataHelper.Command.CommandType = CommandType.Text;

                dataHelper.CommandTimeout = 0;

                dataHelper.AddParameter("@databaseName", ParameterDirection.Input, SqlDbType.NVarChar, databaseName);

                var commandString =
                    "if exists(select * from sys.databases where name = @databaseName)\r\nbegin\r\ndeclare @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@databaseName) + N' SET MULTI_USER WITH ROLLBACK IMMEDIATE';\r\nexec sp_executesql @sql;\r\nend";

                dataHelper.ExecuteNonQuery(commandString);
            }
        }

        /// <summary>
        /// The is database readonly.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <returns>
        /// The result of whether the database is readonly as object. This also throws a SQLException error.
        /// </returns>
        public static bool IsDatabaseReadonly(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            using (var dataHelper = new DataHelper(connectionString))
            {
                dataHelper.AddParameter("@databaseName", ParameterDirection.Input, SqlDbType.NVarChar, builder.InitialCatalog);

                var queryString = "SELECT DATABASEPROPERTYEX(@databaseName, 'Updateability');";

                var value = dataHelper.ExecuteScalar(queryString, CommandType.Text);

                return value.ToString() == "READ_ONLY";
            }
        }

        /// <summary>
        /// add a licence to the database. This will need to be encrypted outside of this method.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string of the database.
        /// </param>
        /// <param name="activeTeam">
        /// The active team in the licence.
        /// </param>
        /// <param name="licenceData">
        /// The encrypted licence data.
        /// </param>
        public static void AddLicence(string connectionString, string activeTeam, byte[] licenceData)
        {
            var licenceDal = DataAccessFactory.CreateLicenceDal(connectionString);
            licenceDal.Add(new LicenceInformation(activeTeam, licenceData));
        }

        /// <summary>
        /// delete the licence from the database.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string of the database.
        /// </param>
        public static void DeleteLicence(string connectionString)
        {
            var licenceDal = DataAccessFactory.CreateLicenceDal(connectionString);
            licenceDal.DeleteLicence();
        }
    }
}
