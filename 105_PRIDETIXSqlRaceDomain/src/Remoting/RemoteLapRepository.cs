/*
 * Sends lap writes for one session to a remote end as EntityMessages tagged LapMessage, each
 * stamped with the session key and connection string from the session context. Add, Remove and
 * Update differ only in the action type they set. All of them go through the base class's
 * SendMessage rather than SendAndReceiveMessage.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Laps;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteLapRepository : RemoteRepositoryBase, ILapRepository
{
    public RemoteLapRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public void Add(IEnumerable<Lap> items)
    {
        // Each lap becomes its own Add message, so a batch of five laps means five sends.
        foreach (var lap in items)
        {
            Add(lap);
        }
    }

    public void Add(Lap item)
    {
        EntityMessage<Lap> message = new EntityMessage<Lap>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Add, MessageEntityType.LapMessage);

        SendMessage(message);
    }


    public void Remove(Lap item)
    {
        EntityMessage<Lap> message = new EntityMessage<Lap>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Remove, MessageEntityType.LapMessage);

        SendMessage(message);
    }

    public void Remove(List<Lap> items)
    {
        // The list goes in a single Remove message instead of one message per lap.
        EntityMessage<Lap> message = new EntityMessage<Lap>(SessionContext.SessionKey, SessionContext.ConnectionString, items,
            Messages.ItemActionType.Remove, MessageEntityType.LapMessage);

        SendMessage(message);
    }

    public void Update(Lap lap)
    {
        // Update sends the whole lap object under the Update action type.
        EntityMessage<Lap> message = new EntityMessage<Lap>(SessionContext.SessionKey, SessionContext.ConnectionString, lap,
            Messages.ItemActionType.Update, MessageEntityType.LapMessage);

        SendMessage(message);
    }
}
