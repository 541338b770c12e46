using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Connection context of a database (SQLite file or SQL Server) reached through a connection
    /// string, with its schema version, engine, data source and file stream root path.
    /// </summary>
    internal class DatabaseConnectionContext : ConnectionContextBase
    {
        private readonly string connectionString;
        private readonly string databaseVersion;
        private readonly DbEngine dbEngine;
        private readonly string dataSource;

        public DatabaseConnectionContext(string connectionString, string databaseVersion, DbEngine dbEngine, string dataSource, bool isReadonly, string rootPath)
        {
            this.connectionString = connectionString;
            this.databaseVersion = databaseVersion;
            this.dbEngine = dbEngine;
            this.dataSource = dataSource;
            IsReadonly = isReadonly;
            RootPath = rootPath;
        }

        /// <summary>
        /// The file stream root path of the connection.
        /// </summary>
        public string RootPath { get; }

        public override string DataSource
        {
            get { return dataSource; }
        }

        public override DbEngine DbEngine
        {
            get { return dbEngine; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
        }

        public override string DatabaseVersion
        {
            get { return databaseVersion; }
        }

        public override string RemoteIpAddress
        {
            // A database connection is reached locally, not through a remote server.
            get { throw new NotSupportedException(); }
        }

        public override int PortNumber
        {
            get { throw new NotSupportedException(); }
        }

        public override string GetContextKey()
        {
            return string.Format("ConnectionString {0}, IsReadonly {1}", ConnectionString, IsReadonly);
        }
    }
}
