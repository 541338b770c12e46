/*
 * Implements the connection persistence interface by forwarding each add, remove, bulk add and
 * list request unchanged to the injected connection store. It keeps no state or logic of its own.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration;

using System.Collections.Generic;
using ZenteRix.Plugins.TelraVex.Interfaces;

internal class ELBETIAConnectionPersistenceService : INASCARConnectionPersistenceService
{
    private readonly INASCARServerConnectionStore connectionStore;

    public ELBETIAConnectionPersistenceService(INASCARServerConnectionStore connectionStore)
    {
        this.connectionStore = connectionStore;
    }

    public void Add(INASCARServerConnection serverConnection)
    {
        connectionStore.Add(serverConnection);
    }

    public void Remove(INASCARServerConnection serverConnection)
    {
        connectionStore.Remove(serverConnection);
    }

    public void AddRange(IList<INASCARServerConnection> serverConnections)
    {
        connectionStore.AddRange(serverConnections);
    }

    public IList<INASCARServerConnection> GetAll()
    {
        // The returned list comes straight from the store.
        return connectionStore.GetConnectionsList();
    }
}
