/*
 * Sends marker writes for one session to a remote end as EntityMessages tagged MarkerMessage, each
 * carrying the session key and connection string from the session context. Every method goes
 * through the base class's SendMessage, and none reads a reply.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteMarkerRepository : RemoteRepositoryBase, IItemRepository<Marker>
{
    public RemoteMarkerRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public void Add(IEnumerable<Marker> items)
    {
        // Markers are sent one message each, so adding n markers costs n sends.
        foreach (var marker in items)
        {
            Add(marker);
        }
    }

    public void Add(Marker item)
    {
        EntityMessage<Marker> message = new EntityMessage<Marker>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Add, MessageEntityType.MarkerMessage);

        SendMessage(message);
    }


    public void Remove(Marker item)
    {
        EntityMessage<Marker> message = new EntityMessage<Marker>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Remove, MessageEntityType.MarkerMessage);

        SendMessage(message);
    }

    public void Remove(List<Marker> items)
    {
        // Removing a list packs all the markers into one message, in contrast to Add(IEnumerable).
        EntityMessage<Marker> message = new EntityMessage<Marker>(SessionContext.SessionKey, SessionContext.ConnectionString, items,
            Messages.ItemActionType.Remove, MessageEntityType.MarkerMessage);

        SendMessage(message);
    }
}
