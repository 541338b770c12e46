using System;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The database a recorder writes to: its engine, data source (server or SQLite file), the
    /// identifier and connection string it is known by, and what happens to its sessions when
    /// they close.
    /// </summary>
    public class DbConfiguration
    {
        public DbConfiguration(Guid recorderId, DbEngine dbEngine, string dataSource, string connectionIdentifier, string connectionString, DeleteSessionOption deleteSessionOnClose)
        {
            RecorderId = recorderId;
            DbEngine = dbEngine;
            DataSource = dataSource;
            ConnectionIdentifier = connectionIdentifier;
            ConnectionString = connectionString;
            DeleteSessionOnClose = deleteSessionOnClose;
        }

        public Guid RecorderId { get; }

        public DbEngine DbEngine { get; }

        public string DataSource { get; }

        public string ConnectionIdentifier { get; }

        public string ConnectionString { get; }

        public DeleteSessionOption DeleteSessionOnClose { get; }

        public override string ToString()
        {
            return $"Recorder {RecorderId}: {DbEngine} {DataSource} ({ConnectionIdentifier})";
        }
    }
}
