/*
 * Sends map writes and data loads for one session to a remote end, choosing the message's generic
 * type and entity tag from the map's runtime class. LinearMap instances go as LinearMapMessage and
 * every other map goes as BilinearMapMessage, each message carrying the session key and connection
 * string. Add and Remove only send through the base class. PopulateDataPoints reads a reply and
 * writes the returned break points and values back onto the map that was passed in.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Maps;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteMapRepository : RemoteRepositoryBase, IMapRepository<MapBase>
{
    public RemoteMapRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public void Add(IEnumerable<MapBase> items)
    {
        // Maps are sent one at a time, so a mixed collection can produce messages under both
        // entity tags.
        foreach(var item in items)
        {
            Add(item);
        }
    }

    public void Add(MapBase item)
    {
        MessageBase message;
        // Anything that is not a LinearMap takes the bilinear branch; there `as` yields null when
        // the item is not a BilinearMap either.
        if (item is LinearMap)
        {
            message = new EntityMessage<LinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString,  item as LinearMap,
            Messages.ItemActionType.Add, MessageEntityType.LinearMapMessage);
        }
        else
        {
            message = new EntityMessage<BilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as BilinearMap,
            Messages.ItemActionType.Add, MessageEntityType.BilinearMapMessage);
        }
        SendMessage(message);
    }


    public void Remove(MapBase item)
    {
        MessageBase message;
        if (item is LinearMap)
        {
            message = new EntityMessage<LinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LinearMap,
            Messages.ItemActionType.Remove, MessageEntityType.LinearMapMessage);
        }
        else
        {
            message = new EntityMessage<BilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as BilinearMap,
            Messages.ItemActionType.Remove, MessageEntityType.BilinearMapMessage);
        }
        SendMessage(message);
    }

    public void Remove(List<MapBase> items)
    {
        // Linear and bilinear maps are split so each group can go in one message of its own
        // generic type; items of neither type fall into no group and are not sent.
        var linearMaps = items.Where(x => x is LinearMap).Select(x => x as LinearMap).ToList();
        EntityMessage<LinearMap> message1 = new EntityMessage<LinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, linearMaps,
                            Messages.ItemActionType.Remove, MessageEntityType.LinearMapMessage);

        // An empty group sends nothing, so a list of one bilinear map and no linear ones produces
        // exactly one message.
        if (linearMaps.Count > 0)
        {
            SendMessage(message1);
        }


        var bilinearMaps = items.Where(x => x is BilinearMap).Select(x => x as BilinearMap).ToList();
        EntityMessage<BilinearMap> message2 = new EntityMessage<BilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, bilinearMaps,
                            Messages.ItemActionType.Remove, MessageEntityType.BilinearMapMessage);

        if (bilinearMaps.Count > 0)
        {
            SendMessage(message2);
        }
    }

    public void PopulateDataPoints(MapBase item)
    {
        MessageBase message;
        if (item is LinearMap)
        {
            message = new EntityMessage<LinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LinearMap,
            Messages.ItemActionType.PopulateMapData, MessageEntityType.LinearMapMessage);
        }
        else
        {
            message = new EntityMessage<BilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as BilinearMap,
            Messages.ItemActionType.PopulateMapData, MessageEntityType.BilinearMapMessage);
        }

        PopulateMapDataMessageResponse response = SendAndReceiveMessage(message) as PopulateMapDataMessageResponse;
        // With no reply, or a reply of another type, the map keeps its existing data.
        if (response == null)
         return;

        item.BreakXPoints = response.BreakXPoints;
        item.Values = response.Values;

        // Only bilinear maps take a second break-point axis from the reply.
        if (item is BilinearMap)
        {
            (item as BilinearMap).BreakYPoints = response.BreakYPoints;
        }

    }
}
