using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Database;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using ZenteRix.Api.Configuration;
using SqlRaceDatabaseConnection = PRIDETIX.SqlRace.Domain.DatabaseConnection;

namespace ZenteRix.Client.Platform.Configuration
{
    /// <summary>
    /// <see cref="IDatabaseConnectionConfigurationService"/> over SQL Race's connection manager: the connections file in
    /// SQL Race's folder, to which SQL Race adds the recorders' SQLite databases on each read. Added and updated
    /// connections are kept here until <see cref="Save"/> hands the user's connections to the manager, which writes its
    /// file; the connections are then read again. SQL Race builds a connection's string from its server and database.
    /// </summary>
    public sealed class DatabaseConnectionConfigurationService : IDatabaseConnectionConfigurationService
    {
        private readonly Lazy<IConnectionManager> connectionManager;
        private readonly object sync = new object();
        private List<IDatabaseConnection> connections;
        private HashSet<IDatabaseConnection> recorderConnections;

        public DatabaseConnectionConfigurationService()
            : this(() =>
            {
                Core.Initialize();
                return ServiceLocator.GetInstance<IConnectionManager>();
            })
        {
        }

        internal DatabaseConnectionConfigurationService(Func<IConnectionManager> connectionManager)
        {
            this.connectionManager = new Lazy<IConnectionManager>(connectionManager);
        }

        public event EventHandler ConnectionsRefreshed;

        public IEnumerable<IDatabaseConnection> DatabaseConnections
        {
            get
            {
                lock (sync)
                {
                    return Connections.ToList();
                }
            }
        }

        private List<IDatabaseConnection> Connections
        {
            get
            {
                if (connections == null)
                {
                    Read(false);
                }

                return connections;
            }
        }

        public void AddConnection(IDatabaseConnection connection)
        {
            lock (sync)
            {
                Connections.Add(connection);
            }
        }

        public void UpdateConnection(IDatabaseConnection connection, IDatabaseConnection existingConnection)
        {
            lock (sync)
            {
                var index = Connections.IndexOf(existingConnection);
                if (index < 0)
                {
                    connections.Add(connection);
                }
                else
                {
                    connections[index] = connection;
                }
            }
        }

        public void RemoveConnection(IDatabaseConnection connection)
        {
            lock (sync)
            {
                Connections.Remove(connection);
            }
        }

        /// <summary>
        /// The recorders' databases are left out of the file: SQL Race adds them again on each read.
        /// </summary>
        public void Save()
        {
            lock (sync)
            {
                var userConnections = Connections.Where(c => !recorderConnections.Contains(c)).Select(ToSqlRace).ToList();
                connectionManager.Value.UpdateConnectionsList(userConnections);
                connectionManager.Value.SaveConnections();
                Read(true);
            }

            ConnectionsRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private void Read(bool fromFile)
        {
            var recorderIdentifiers = new HashSet<string>(ServiceLocator.GetInstance<ISqliteConfigurationService>()
                .GetSqliteRecordersConnection().Select(c => c.NonFriendlyIdentifier));
            connections = new List<IDatabaseConnection>();
            recorderConnections = new HashSet<IDatabaseConnection>();
            foreach (var connection in connectionManager.Value.GetDatabaseConnections(fromFile))
            {
                var databaseConnection = new Api.Configuration.DatabaseConnection
                {
                    FriendlyName = connection.FriendlyName,
                    ServerName = connection.ServerName,
                    DatabaseName = connection.DatabaseName,
                    ConnectionString = connection.GetConnectionString(),
                    IsSqlite = connection.IsSqlite,
                    IsDatabaseStoredRootPath = connection.IsDatabaseStoredRootPath,
                    RootPath = connection.RootPath
                };
                connections.Add(databaseConnection);
                if (connection.IsSqlite && recorderIdentifiers.Contains(connection.NonFriendlyIdentifier))
                {
                    recorderConnections.Add(databaseConnection);
                }
            }
        }

        /// <summary>
        /// The manager matches connections by their server and database (a SQLite one by its server, the SQLite
        /// connection string), so each entry is given that identifier.
        /// </summary>
        private static SqlRaceDatabaseConnection ToSqlRace(IDatabaseConnection connection)
        {
            SqlRaceDatabaseConnection sqlRaceConnection = connection.IsSqlite
                ? new SqliteDatabaseConnection(connection.DatabaseName, connection.ServerName, connection.FriendlyName)
                : new SqlServerDatabaseConnection(connection.ServerName, connection.DatabaseName, connection.FriendlyName);
            sqlRaceConnection.SetRootPath(connection.RootPath, connection.IsDatabaseStoredRootPath);
            return sqlRaceConnection;
        }
    }
}
