using System;
using System.Data.SqlClient;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Recognised forms, checked in this order: "Transient:" (case-insensitive), "SqlServer:"
    /// (case-sensitive), "SqlRaceServer:" (case-sensitive), and otherwise a plain connection string
    /// that is validated.
    /// </summary>
    public static class ConnectionStringParser
    {
        private const string TransientPrefix = "Transient:";
        private const string SqlServerPrefix = "SqlServer:";
        private const string RemotePrefix = "SqlRaceServer:";
        private const string RemoteIpAddressKey = "RemoteIpAddress=";
        private const string PortKey = "Port=";
        private const string LocalConnectionStringKey = "LocalConnectionString=";

        /// <summary>
        /// Builds the connection string for a remote server connection.
        /// </summary>
        /// <param name="remoteIpAddress">The address of the remote server.</param>
        /// <param name="portNumber">The port number of the remote server.</param>
        /// <param name="localConnectionString">The connection string of the local database.</param>
        /// <returns>The remote connection string.</returns>
        public static string BuildRemoteConnectionString(string remoteIpAddress, int portNumber, string localConnectionString)
        {
            return string.Format("SqlRaceServer:RemoteIpAddress={0}#Port={1}#LocalConnectionString={2}", remoteIpAddress, portNumber, localConnectionString);
        }

        /// <summary>
        /// Builds the connection string for a database on the given server.
        /// </summary>
        /// <param name="serverName">The server name, or the SQLite connection string.</param>
        /// <param name="databaseName">The database name.</param>
        /// <returns>The database connection string; empty if the database engine is not recognised.</returns>
        public static string BuildSqlServerDatabaseConnectionString(string serverName, string databaseName)
        {
            switch (DatabaseConnectionManager.GetDbEngine(serverName))
            {
                case DbEngine.SqLite:
                    // For SQLite the server name is already the full connection string, so
                    // databaseName is ignored.
                    return serverName;
                case DbEngine.SQLServer:
                    return string.Format("server={0};Initial Catalog={1};Trusted_Connection=True;", serverName, databaseName);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the connection string for the given SQL Server.
        /// </summary>
        /// <param name="serverName">The server name.</param>
        /// <returns>The server connection string.</returns>
        public static string BuildSqlServerDatabaseConnectionString(string serverName)
        {
            return string.Format("server={0};Trusted_Connection=True;", serverName);
        }

        /// <summary>
        /// Builds the connection string for a database on the given server, logging in with the
        /// given security mode.
        /// </summary>
        /// <param name="serverName">The server name, or the SQLite connection string.</param>
        /// <param name="databaseName">The database name.</param>
        /// <param name="securityMode">Windows authentication, or mixed mode with the user name and password.</param>
        /// <param name="userName">The SQL Server login, used in mixed mode.</param>
        /// <param name="password">The password of the login, used in mixed mode.</param>
        /// <returns>The database connection string; empty if the database engine is not recognised.</returns>
        public static string BuildDatabaseConnectionString(string serverName, string databaseName, Common.SecurityMode securityMode, string userName, string password)
        {
            switch (DatabaseConnectionManager.GetDbEngine(serverName))
            {
                case DbEngine.SqLite:
                    return serverName;
                case DbEngine.SQLServer:
                    return string.Format("server={0};Initial Catalog={1};{2}", serverName, databaseName, BuildSecurity(securityMode, userName, password));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the connection string for the given SQL Server, logging in with the given
        /// security mode.
        /// </summary>
        public static string BuildDatabaseConnectionString(string serverName, Common.SecurityMode securityMode, string userName, string password)
        {
            return string.Format("server={0};{1}", serverName, BuildSecurity(securityMode, userName, password));
        }

        private static string BuildSecurity(Common.SecurityMode securityMode, string userName, string password)
        {
            return securityMode == Common.SecurityMode.MixedMode
                ? string.Format("User ID={0};Password={1};", userName, password)
                : "Trusted_Connection=True;";
        }

        /// <summary>
        /// Indicates whether connection pooling is enabled for the connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>true if pooling is not specified or is enabled; otherwise false.</returns>
        /// <exception cref="ArgumentNullException">connectionString is null or empty.</exception>
        public static bool GetPooling(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            var builder = new SqlConnectionStringBuilder(connectionString);
            // A string that does not mention Pooling counts as pooled, matching the SqlClient
            // default.
            return !builder.ContainsKey("Pooling") || builder.Pooling;
        }

        internal static ConnectionInformationBase GetLocalConnectionInformation(string connectionString)
        {
            var connectionInformation = GetConnectionInformation(connectionString);

            var remoteConnectionInformation = connectionInformation as RemoteConnectionInformation;
            if (remoteConnectionInformation != null)
            {
                // A remote connection is replaced by its local database connection string,
                // dropping the address and port.
                connectionInformation = new DatabaseConnectionInformation(remoteConnectionInformation.ConnectionString);
            }

            return connectionInformation;
        }

        internal static ConnectionInformationBase GetConnectionInformation(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (connectionString.StartsWith(TransientPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return new TransientConnectionInformation(GetEndOfString(connectionString, TransientPrefix.Length));
            }

            if (connectionString.StartsWith(SqlServerPrefix, StringComparison.Ordinal))
            {
                return new DatabaseConnectionInformation(GetEndOfString(connectionString, SqlServerPrefix.Length));
            }

            if (connectionString.StartsWith(RemotePrefix, StringComparison.Ordinal))
            {
                var parts = GetEndOfString(connectionString, RemotePrefix.Length).Split('#');

                // Without '#' the older ';'-separated form is expected: the address first, then
                // the port. A missing port field throws IndexOutOfRangeException, and a
                // non-numeric port throws FormatException.
                if (parts.Length == 1)
                {
                    // Older format without a local connection string; the local one comes from the server settings.
                    parts = GetEndOfString(connectionString, RemotePrefix.Length).Split(';');
                    var address = GetEndOfString(parts[0], RemoteIpAddressKey.Length);
                    var port = int.Parse(GetEndOfString(parts[1], PortKey.Length));
                    var serverSettings = new ServerSettings(ServiceLocator.GetInstance<ISettingsStore>().GetSettings("ServerOptions", "90A28D51-6577-4B9B-9965-DC94AE3A8728"));
                    return new RemoteConnectionInformation(address, port, serverSettings.ConnectionString);
                }

                var remoteIpAddress = GetEndOfString(parts[0], RemoteIpAddressKey.Length);
                // Fields are read by position, not by key. Each value is taken after the expected
                // key's length, without checking that the key is present.
                var portNumber = int.Parse(GetEndOfString(parts[1], PortKey.Length));
                var localConnectionString = GetEndOfString(parts[2], LocalConnectionStringKey.Length);
                return new RemoteConnectionInformation(remoteIpAddress, portNumber, localConnectionString);
            }

            // Only plain strings are validated. Prefixed strings skip this check, including
            // "SqlServer:" forms that use SQL authentication.
            ValidateConnectionString(connectionString);
            return new DatabaseConnectionInformation(connectionString);
        }

        private static void ValidateConnectionString(string connectionString)
        {
            if (DatabaseConnectionManager.GetDbEngine(connectionString) == DbEngine.SQLServer &&
                !new SqlConnectionStringBuilder(connectionString).IntegratedSecurity)
            {
                throw new ArgumentException(string.Format("Invalid connection string ({0}). SQL authentication not supported", connectionString));
            }
        }

        /// <summary>
        /// Returns everything after pos. When pos is past the end of value, Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetEndOfString(string value, int pos)
        {
            return value.Substring(pos, value.Length - pos);
        }
    }
}
