using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The databases that the recorders of this process write to, one entry a recorder. The
    /// process shares one instance (GetRecordersConfiguration); the SQLite ones are offered as
    /// connections.
    /// </summary>
    public class RecordersConfiguration : IRecordersConfiguration
    {
        private static readonly RecordersConfiguration Instance = new RecordersConfiguration();

        private readonly object locker = new object();
        private readonly Dictionary<Guid, DbConfiguration> configurations = new Dictionary<Guid, DbConfiguration>();

        private RecordersConfiguration()
        {
        }

        public event EventHandler<DbConfiguration> NewDatabaseAdded;

        public static RecordersConfiguration GetRecordersConfiguration()
        {
            return Instance;
        }

        /// <summary>
        /// Adds or replaces the recorder's entry. The engine is named as in connection strings
        /// ("SQLite" or "SQLServer", any case); any other name leaves the engine None.
        /// </summary>
        public void AddConfiguration(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, DeleteSessionOption deleteSessionOnClose)
        {
            var configuration = new DbConfiguration(recorderId, ParseDbEngine(dbEngine), dataSource, connectionIdentifier, connectionString, deleteSessionOnClose);
            lock (locker)
            {
                configurations[recorderId] = configuration;
            }

            NewDatabaseAdded?.Invoke(this, configuration);
        }

        /// <summary>
        /// With deleteSessionOnClose the recorded sessions are deleted when closed.
        /// </summary>
        public void AddConfiguration(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose)
        {
            AddConfiguration(recorderId, dbEngine, dataSource, connectionIdentifier, connectionString,
                deleteSessionOnClose ? DeleteSessionOption.RecordedSessions : DeleteSessionOption.NoSessionDelete);
        }

        public IReadOnlyList<DbConfiguration> GetAllConfigs()
        {
            lock (locker)
            {
                return configurations.Values.ToList();
            }
        }

        public void RemoveConfiguration(Guid recorderId)
        {
            lock (locker)
            {
                configurations.Remove(recorderId);
            }
        }

        private static DbEngine ParseDbEngine(string dbEngine)
        {
            switch (dbEngine?.Trim().ToLowerInvariant())
            {
                case "sqlite":
                    return DbEngine.SqLite;
                case "sqlserver":
                    return DbEngine.SQLServer;
                default:
                    return DbEngine.None;
            }
        }
    }
}
