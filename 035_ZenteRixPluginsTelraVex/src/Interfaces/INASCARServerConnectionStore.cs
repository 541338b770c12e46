/*
 * Holds server connections: add one or many, remove one, look one up by Guid, or list them all.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using System.Collections.Generic;

    internal interface INASCARServerConnectionStore
    {
        void AddRange(IList<INASCARServerConnection> elbetiaServerConnections);

        void Add(INASCARServerConnection elbetiaServerConnection);

        void Remove(INASCARServerConnection elbetiaServerConnection);

        INASCARServerConnection Get(System.Guid identifier);

        IList<INASCARServerConnection> GetConnectionsList();
    }
}
