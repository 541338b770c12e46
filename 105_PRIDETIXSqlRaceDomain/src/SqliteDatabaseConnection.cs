namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Class that represents a SQLite database connection
    /// </summary>
    public sealed class SqliteDatabaseConnection : DatabaseConnection
    {
        private readonly string sqliteFile;

        /// <summary>
        /// The identifier fills both ServerName and NonFriendlyIdentifier, and the file path
        /// becomes DatabaseName as well as the file used in the connection string.
        /// </summary>
        internal SqliteDatabaseConnection(string sqliteFile, string identifier, string friendlyName) : base(friendlyName)
        {
            this.sqliteFile = sqliteFile;
            FriendlyName = friendlyName;
            ServerName = identifier;
            NonFriendlyIdentifier = identifier;
            DatabaseName = sqliteFile;
        }

        internal SqliteDatabaseConnection(string serverName, string databaseName, string friendlyName, string rootPath) : base(serverName, databaseName, friendlyName, rootPath)
        {
            this.sqliteFile = databaseName;
        }

       public override string Identifier
        {
            get { return FriendlyName; }
        }

        /// <summary>
        /// Assigned only by the first constructor, so connections made with the second constructor
        /// return null here.
        /// </summary>
        public override string NonFriendlyIdentifier { get; }

        public override ConnectionInformationBase GetConnectionInformation()
        {
            return new DatabaseConnectionInformation(GetConnectionString());
        }

        public override string GetConnectionString()
        {

            return "DbEngine=SQLite;Data Source=" + sqliteFile + ";PRAGMA journal_mode=WAL;";
        }

        /// <summary>
        /// Returns true for every argument, so the filestream check never fails for SQLite.
        /// </summary>
        protected override bool TestFilestreamAccess(ConnectionInformationBase connectionInformation, string rootPath, bool readOnly)
        {
            return true;
        }
    }
}
