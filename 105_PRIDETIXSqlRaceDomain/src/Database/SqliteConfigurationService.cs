/*
 * Answers SQLite questions for the rest of the system, using recorder configurations whose engine
 * is SQLite. It builds a connection for each such recorder, decides whether a session on a given
 * connection should be deleted, builds the connection to the session indexing cache, and clears
 * connection pools on shutdown. Each query re-reads all configurations from
 * IRecordersConfiguration instead of keeping them.
 */
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Database
{
    internal class SqliteConfigurationService : ISqliteConfigurationService
    {
        /// <summary>
        /// The cache connection uses this friendly name and the identifier below. Recorder
        /// connections instead take both values from the database file name.
        /// </summary>
        private const string IndexingCacheFriendlyName = "Session Indexing Cache";
        private const string IndexingCacheIdentifier = "SessionIndexingCache";

        private readonly IPathAdapter pathAdapter;
        private readonly IRecordersConfiguration recordersConfiguration;
        private readonly ISqlRaceEnvironmentInfoProvider sqlRaceEnvironmentInfoProvider;

        public SqliteConfigurationService(
            ISqlRaceEnvironmentInfoProvider sqlRaceEnvironmentInfoProvider,
            IRecordersConfiguration recordersConfiguration,
            IPathAdapter pathAdapter)
        {
            this.sqlRaceEnvironmentInfoProvider = sqlRaceEnvironmentInfoProvider;
            this.recordersConfiguration = recordersConfiguration;
            this.pathAdapter = pathAdapter;
        }

        public IEnumerable<DatabaseConnection> GetSqliteRecordersConnection()
        {
            IEnumerable<DbConfiguration> configurations = this.recordersConfiguration.GetAllConfigs().Where(x => x.DbEngine == DbEngine.SqLite);

            var databaseConnections = new List<DatabaseConnection>();

            foreach (DbConfiguration config in configurations)
            {
                // The file name without its extension serves as both identifier and friendly name.
                // For example, a data source of Rec1.db gives Rec1 for both.
                string sqliteFilename = this.pathAdapter.GetFileNameWithoutExtension(config.DataSource);

                databaseConnections.Add(new SqliteDatabaseConnection(config.DataSource, sqliteFilename, sqliteFilename));
            }

            return databaseConnections;
        }

        public bool DeleteSqliteSession(string connectionString)
        {
            IEnumerable<DbConfiguration> configurations = this.recordersConfiguration.GetAllConfigs().Where(x => x.DbEngine == DbEngine.SqLite);

            // True when at least one SQLite recorder has an identifier equal to the connection
            // string and a delete option other than NoSessionDelete. An unmatched string, or
            // having no SQLite recorders, gives false.
            return configurations.Any(recorder => recorder.DeleteSessionOnClose != DeleteSessionOption.NoSessionDelete &&
                                              recorder.ConnectionIdentifier == connectionString);
        }

        public DatabaseConnection GetSqliteSessionIndexingCacheConnection()
        {
            // The path comes from the environment info provider, not from recorder configurations,
            // so this connection is built even when no SQLite recorder is configured.
            return new SqliteDatabaseConnection(this.sqlRaceEnvironmentInfoProvider.SqliteSessionIndexingCacheFilePath,
                IndexingCacheIdentifier, IndexingCacheFriendlyName);
        }

        public void ShutdownSqlite()
        {
            SQLiteDataHelper.ClearAllPools();
        }
    }
}
