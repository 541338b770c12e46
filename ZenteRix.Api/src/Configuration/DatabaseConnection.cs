namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// Plain settable connection details. Nothing here checks them or ties ConnectionString to the
    /// server and database names.
    /// </summary>
    public sealed class DatabaseConnection : IDatabaseConnection
    {
        public string FriendlyName { get; set; }

        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string ConnectionString { get; set; }

        public bool IsSqlite { get; set; }

        public bool IsDatabaseStoredRootPath { get; set; }

        public string RootPath { get; set; }
    }
}
