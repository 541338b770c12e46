namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Where a recorder writes its sessions, and whether they are deleted when closed.
    /// </summary>
    public sealed class RecorderConfiguration : IDbConfiguration
    {
        public RecorderConfiguration(string dbEngine, string dataSource, string connectionIdentifier, string sqlRaceConnectionString,
            bool deleteSessionOnClose)
        {
            DbEngine = dbEngine;
            DataSource = dataSource;
            ConnectionIdentifier = connectionIdentifier;
            // None of these strings is checked, and none is derived from another. The connection
            // string is stored separately from the data source.
            SqlRaceConnectionString = sqlRaceConnectionString;
            DeleteSessionOnClose = deleteSessionOnClose;
        }

        public string DbEngine { get; }

        public string DataSource { get; }

        public string ConnectionIdentifier { get; }

        public string SqlRaceConnectionString { get; }

        public bool DeleteSessionOnClose { get; }
    }
}
