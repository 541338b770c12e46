namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Class that represents a SQL Server database connection
    /// </summary>
    public sealed class SqlServerDatabaseConnection : DatabaseConnection
    {
        /// <summary>
        /// Creates a new empty <see cref="SqlServerDatabaseConnection"/> object
        /// </summary>
        public SqlServerDatabaseConnection(string friendlyName) : base(friendlyName)
        {
        }

        /// <summary>
        /// Creates a new <see cref="SqlServerDatabaseConnection"/> object
        /// </summary>
        public SqlServerDatabaseConnection(string serverName, string databaseName, string friendlyName) : base(serverName, databaseName, friendlyName)
        {
        }

        /// <summary>
        /// Creates a new <see cref="SqlServerDatabaseConnection"/> object
        /// </summary>
        public SqlServerDatabaseConnection(string serverName, string databaseName, string friendlyName, string rootPath) : base(serverName, databaseName, friendlyName, rootPath)
        {
        }

        /// <summary>
        /// Uses the friendly name as the identifier, not the server and database names.
        /// </summary>
        public override string Identifier
        {
            get { return FriendlyName; }
        }

        public override string NonFriendlyIdentifier
        {
            get
            {
                // With no database name this returns the bare server name, not the name followed
                // by a backslash.
                if (string.IsNullOrEmpty(DatabaseName))
                {
                    return ServerName;
                }

                // Example: server "srv" and database "db" give "srv\db".
                return ServerName + "\\" + DatabaseName;
            }
        }

        /// <summary>
        /// Returns the connection info of this connection
        /// </summary>
        /// <returns></returns>
        public override ConnectionInformationBase GetConnectionInformation()
        {
            // Builds the connection information with the database name included.
            return new DatabaseConnectionInformation(GetConnectionString(true));
        }

        /// <summary>
        /// Returns the connection string for this connection
        /// </summary>
        public override string GetConnectionString()
        {
            return ConnectionStringParser.BuildSqlServerDatabaseConnectionString(ServerName, DatabaseName);
        }

        /// <summary>
        /// Returns the connection string for this connection
        /// </summary>
        /// <param name="includeDatabase">Whether to include database name or not</param>
        /// <returns>Connection string</returns>
        public string GetConnectionString(bool includeDatabase)
        {

            if (!includeDatabase)
            {
                // Without the database name the connection string targets the server only.
                return ConnectionStringParser.BuildSqlServerDatabaseConnectionString(ServerName);
            }
            return ConnectionStringParser.BuildSqlServerDatabaseConnectionString(ServerName, DatabaseName);
        }
    }
}
