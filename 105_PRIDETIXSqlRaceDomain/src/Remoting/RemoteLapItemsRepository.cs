/*
 * Sends lap data item writes and binary reads for one session to a remote end as EntityMessages
 * tagged LapDataItemMessage, stamped with the session key and connection string. Add and Remove
 * only send through the base class. GetBinaryData uses SendAndReceiveMessage and takes the bytes
 * from the typed reply.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteLapItemsRepository : RemoteRepositoryBase, IBinaryItemRepository<LapDataItem>
{
    public RemoteLapItemsRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public void Add(IEnumerable<LapDataItem> items)
    {
        // Items are sent one message each, so a collection of n items produces n Add messages.
        foreach (var lapItem in items)
        {
            Add(lapItem);
        }
    }

    public void Add(LapDataItem item)
    {
        EntityMessage<LapDataItem> message = new EntityMessage<LapDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Add, MessageEntityType.LapDataItemMessage);

        SendMessage(message);
    }


    public void Remove(LapDataItem item)
    {
        EntityMessage<LapDataItem> message = new EntityMessage<LapDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Remove, MessageEntityType.LapDataItemMessage);

        SendMessage(message);
    }

    public void Remove(List<LapDataItem> items)
    {
        // The whole list travels in one Remove message.
        EntityMessage<LapDataItem> message = new EntityMessage<LapDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, items,
                Messages.ItemActionType.Remove, MessageEntityType.LapDataItemMessage);

        SendMessage(message);
    }

    public byte[] GetBinaryData(LapDataItem item)
    {
        // The ReadBinary action asks the remote side for the item's binary payload; this is the
        // only method here that reads an answer.
        EntityMessage<LapDataItem> message = new EntityMessage<LapDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.ReadBinary, MessageEntityType.LapDataItemMessage);

        DataItemGetBinaryDataMessageResponse response = SendAndReceiveMessage(message) as DataItemGetBinaryDataMessageResponse;

        // A missing reply, or one of another type, gives a zero-length array rather than null.
        return response != null 
            ? response.Data 
            :  new byte[0];
    }
}
