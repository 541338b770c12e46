using System.Collections.Generic;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// The program's data service connections.
    /// </summary>
    public interface IServiceConnectionController
    {
        IReadOnlyCollection<IServiceDataSource> ServiceConnections { get; }

        void Initialise();

        /// <summary>
        /// Keeps the connection of that identifier (a new one when none has it) with its name and addresses.
        /// </summary>
        void SaveConnection(System.Guid identifier, string name, System.Uri uri, System.Uri webSocketUri);

        void RemoveConnection(System.Guid identifier);

        /// <summary>
        /// A connection was added, removed or changed (its identifier).
        /// </summary>
        event System.EventHandler<System.Guid> ConnectionAdded;

        event System.EventHandler<System.Guid> ConnectionRemoved;

        event System.EventHandler<System.Guid> ConnectionModified;
    }
}
