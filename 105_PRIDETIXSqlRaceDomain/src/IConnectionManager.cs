using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines members to create connection to underlying data sources.
    /// </summary>
    public interface IConnectionManager
    {
        #region Public Methods

        /// <summary>
        /// Gets the connection context given the connection information. If the source location 
        /// is a path in a file system, then a ConnectionContext will be returned else a 
        /// DatabaseConnectionContext.
        /// </summary>
        /// <param name="connectionInformation">The connection information.</param>
        /// <returns>
        /// DatabaseConnectionContext or ConnectionContext.
        /// </returns>
        ConnectionContextBase GetConnectionContext(ConnectionInformationBase connectionInformation);

        /// <summary>
        /// Gets the database connections.
        /// </summary>
        /// <param name="forceReloadFromFile">if set to <c>true</c> [force reload from file].</param>
        /// <returns>List of database connection objects that represent the saved connections.</returns>
        IEnumerable<DatabaseConnection> GetDatabaseConnections(bool forceReloadFromFile = false);

        /// <summary>
        /// Retrieves the data source portion of a connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>DataSource portion of the input connection string.</returns>
        string GetDataSource(string connectionString);

        /// <summary>
        /// Retrieves the database access engine in which the specified connection string is in.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>DbEngine instance corresponding to the DB access engine in which the specified connection string is used to connect to.</returns>
        DbEngine GetDbEngine(string connectionString);

        /// <summary>
        /// Gets the root path for a supplied connectionString.  This is currently only for a file system.  
        /// Assuming a connectionString of Z:\path\connectionInformation.cxn the return would be Z:\path.
        /// If the source of the connectionString is not a file system or a cxn file, then null will be returned.
        /// </summary>
        /// <param name="connectionString">The connectionString.</param>
        string GetRootPathForConnectionString(string connectionString);

        /// <summary>
        /// Gets the database connection for caching sessions indexing in Sqlite sessions.
        /// </summary>
        /// <returns>DatabaseConnection for caching sessions indexing in Sqlite Sessions.</returns>
        DatabaseConnection GetSqliteSessionIndexingCacheConnection();

        /// <summary>
        /// Loads the saved connections.
        /// </summary>
        /// <returns>The loaded connections.</returns>
        IEnumerable<ConnectionBase> LoadSqlRaceConnections();

        /// <summary>
        /// Saves the connections.
        /// </summary>
        void SaveConnections();

        /// <summary>
        /// Updates the list of connections with the supplied connections.
        /// </summary>
        /// <param name="loadedConnections">The loaded connections.</param>
        void UpdateConnectionsList(IList<DatabaseConnection> loadedConnections);

        #endregion Public Methods
    }
}
