using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// The user's database connections; changes are kept when <see cref="Save"/> runs.
    /// </summary>
    public interface IDatabaseConnectionConfigurationService
    {
        IEnumerable<IDatabaseConnection> DatabaseConnections { get; }

        /// <summary>
        /// The connections were read again.
        /// </summary>
        event EventHandler ConnectionsRefreshed;

        void AddConnection(IDatabaseConnection connection);

        void UpdateConnection(IDatabaseConnection connection, IDatabaseConnection existingConnection);

        void RemoveConnection(IDatabaseConnection connection);

        void Save();
    }
}
