/*
 * Passes lap constant writes for one session to a remote end as EntityMessages tagged
 * LapConstantMessage, each carrying the session key and connection string. Single items and lists
 * both go through the base class's SendMessage, and no method here reads a reply.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteLapConstantsRepository : RemoteRepositoryBase, IBinaryItemRepository<LapConstant>
{
    public RemoteLapConstantsRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public void Add(IEnumerable<LapConstant> constants)
    {
        // Each constant goes out in its own Add message, so three constants cost three sends,
        // unlike Remove(List), which packs the whole list into one message.
        foreach(var lapConstant in constants)
        {
            Add(lapConstant);
        }
    }

    public void Add(LapConstant item)
    {
        EntityMessage<LapConstant> message = new EntityMessage<LapConstant>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Add, MessageEntityType.LapConstantMessage);

        SendMessage(message);
    }


    public void Remove(LapConstant item)
    {
        EntityMessage<LapConstant> message = new EntityMessage<LapConstant>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Remove, MessageEntityType.LapConstantMessage);

        SendMessage(message);
    }

    public void Remove(List<LapConstant> items)
    {
        // The list is carried by a single Remove message rather than one message per item.
        EntityMessage<LapConstant> message = new EntityMessage<LapConstant>(SessionContext.SessionKey, SessionContext.ConnectionString, items,
                Messages.ItemActionType.Remove, MessageEntityType.LapConstantMessage);

        SendMessage(message);
    }

    public byte[] GetBinaryData(LapConstant item)
    {
        // Every call throws, so binary reads of lap constants are not offered through this
        // repository.
        throw new NotImplementedException("Not supported for lap constants");
    }

}
