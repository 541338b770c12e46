/*
 * Sends lap map writes and data loads for one session to a remote end, choosing the message's
 * generic type and entity tag from the map's runtime class. LapLinearMap instances go as
 * LapLinearMapMessage and every other map goes as LapBilinearMapMessage, each message carrying the
 * session key and connection string. Add and Remove only send through the base class.
 * PopulateDataPoints reads a reply and copies the returned break points and values onto the map
 * that was passed in.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Maps;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteLapMapRepository : RemoteRepositoryBase, IMapRepository<LapMapBase>
{
    public RemoteLapMapRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public void Add(IEnumerable<LapMapBase> items)
    {
        // Maps are sent one at a time, so each one can go under a different entity tag.
        foreach (var item in items)
        {
            Add(item);
        }
    }

    public void Add(LapMapBase item)
    {
        MessageBase message;
        // Anything that is not a LapLinearMap takes the bilinear branch; there `as` yields null
        // when the item is not a LapBilinearMap either.
        if (item is LapLinearMap)
        {
            message = new EntityMessage<LapLinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LapLinearMap,
            Messages.ItemActionType.Add, MessageEntityType.LapLinearMapMessage);
        }
        else
        {
            message = new EntityMessage<LapBilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LapBilinearMap,
            Messages.ItemActionType.Add, MessageEntityType.LapBilinearMapMessage);
        }
        SendMessage(message);
    }


    public void Remove(LapMapBase item)
    {
        MessageBase message;
        if (item is LapLinearMap)
        {
            message = new EntityMessage<LapLinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LapLinearMap,
            Messages.ItemActionType.Remove, MessageEntityType.LapLinearMapMessage);
        }
        else
        {
            message = new EntityMessage<LapBilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LapBilinearMap,
            Messages.ItemActionType.Remove, MessageEntityType.LapBilinearMapMessage);
        }
        SendMessage(message);
    }

    public void Remove(List<LapMapBase> items)
    {
        // Linear and bilinear maps are split so each group can go in one message of its own
        // generic type; items of neither type land in no group and are not sent.
        var linearMaps = items.Where(x => x is LapLinearMap).Select(x => x as LapLinearMap).ToList();
        EntityMessage<LapLinearMap> message1 = new EntityMessage<LapLinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, linearMaps,
                            Messages.ItemActionType.Remove, MessageEntityType.LapLinearMapMessage);

        // An empty group sends nothing, so a list of two linear maps and no bilinear ones produces
        // exactly one message.
        if (linearMaps.Count > 0)
        {
            SendMessage(message1);
        }


        var bilinearMaps = items.Where(x => x is LapBilinearMap).Select(x => x as LapBilinearMap).ToList();
        EntityMessage<LapBilinearMap> message2 = new EntityMessage<LapBilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, bilinearMaps,
                            Messages.ItemActionType.Remove, MessageEntityType.LapBilinearMapMessage);

        if (bilinearMaps.Count > 0)
        {
            SendMessage(message2);
        }
    }

    public void PopulateDataPoints(LapMapBase item)
    {
        MessageBase message;
        if (item is LapLinearMap)
        {
            message = new EntityMessage<LapLinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LapLinearMap,
            Messages.ItemActionType.PopulateMapData, MessageEntityType.LapLinearMapMessage);
        }
        else
        {
            message = new EntityMessage<LapBilinearMap>(SessionContext.SessionKey, SessionContext.ConnectionString, item as LapBilinearMap,
            Messages.ItemActionType.PopulateMapData, MessageEntityType.LapBilinearMapMessage);
        }

        PopulateMapDataMessageResponse response = SendAndReceiveMessage(message) as PopulateMapDataMessageResponse;

        // With no reply, or a reply of another type, the map is left as it was.
        if (response != null)
        {
            item.BreakXPoints = response.BreakXPoints;
            item.Values = response.Values;

            // Only bilinear maps take a second break-point axis from the reply.
            if (item is LapBilinearMap)
            {
                (item as LapBilinearMap).BreakYPoints = response.BreakYPoints;
            }
        }
    }
}
