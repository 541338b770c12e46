namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A database that SQL Race connects to (SQL Server database or SQLite file), as listed in
    /// the connections file: server, database, friendly name and the root path of its file
    /// storage.
    /// </summary>
    public abstract class DatabaseConnection : ConnectionBase
    {
        protected DatabaseConnection(string friendlyName)
            : base(friendlyName)
        {
        }

        protected DatabaseConnection(string serverName, string databaseName, string friendlyName)
            : base(friendlyName)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
        }

        protected DatabaseConnection(string serverName, string databaseName, string friendlyName, string rootPath)
            : this(serverName, databaseName, friendlyName)
        {
            RootPath = rootPath;
        }

        public string ServerName { get; protected set; }

        public string DatabaseName { get; protected set; }

        /// <summary>
        /// Folder of the connection's file storage.
        /// </summary>
        public string RootPath { get; private set; }

        /// <summary>
        /// True when RootPath was read from the database rather than from the connections file.
        /// </summary>
        public bool IsDatabaseStoredRootPath { get; private set; }

        private bool? isSqlite;

        /// <summary>
        /// True for a SQLite file connection unless the connections file reader set it otherwise.
        /// </summary>
        public bool IsSqlite { get => isSqlite ?? this is SqliteDatabaseConnection; internal set => isSqlite = value; }

        internal void SetRootPath(string rootPath, bool isDatabaseStoredRootPath)
        {
            RootPath = rootPath;
            IsDatabaseStoredRootPath = isDatabaseStoredRootPath;
        }

        /// <summary>
        /// Takes the settings of a reloaded entry for the same connection, so that references to
        /// this object stay valid.
        /// </summary>
        internal void Update(DatabaseConnection other)
        {
            ServerName = other.ServerName;
            DatabaseName = other.DatabaseName;
            FriendlyName = other.FriendlyName;
            SetRootPath(other.RootPath, other.IsDatabaseStoredRootPath);
        }

        public override string ToString()
        {
            return $"{FriendlyName} ({ServerName}, {DatabaseName})";
        }
    }
}
