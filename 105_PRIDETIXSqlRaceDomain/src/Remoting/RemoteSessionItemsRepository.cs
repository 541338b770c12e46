/*
 * Forwards session data item changes to the remote server as entity messages tagged with the
 * session key and connection string. Adds and removes are sent without waiting for a reply; only
 * GetBinaryData waits for a response.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class RemoteSessionItemsRepository : RemoteRepositoryBase, IBinaryItemRepository<SessionDataItem>
    {
        public RemoteSessionItemsRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>
        /// Sends one message per item, whereas Remove(List) puts the whole list into a single
        /// message.
        /// </summary>
        public void Add(IEnumerable<SessionDataItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Add(SessionDataItem item)
        {
            var message = new EntityMessage<SessionDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.Add, MessageEntityType.SessionDataItemMessage);
            SendMessage(message);
        }

        public void Remove(SessionDataItem item)
        {
            var message = new EntityMessage<SessionDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.Remove, MessageEntityType.SessionDataItemMessage);
            SendMessage(message);
        }

        public void Remove(List<SessionDataItem> items)
        {
            var message = new EntityMessage<SessionDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, items, ItemActionType.Remove, MessageEntityType.SessionDataItemMessage);
            SendMessage(message);
        }

        /// <summary>
        /// Any reply other than a binary data response, including an error reply that HandleError
        /// does not turn into an exception, yields an empty array instead of null.
        /// </summary>
        public byte[] GetBinaryData(SessionDataItem item)
        {
            var message = new EntityMessage<SessionDataItem>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.ReadBinary, MessageEntityType.SessionDataItemMessage);
            var response = SendAndReceiveMessage(message) as DataItemGetBinaryDataMessageResponse;
            if (response != null)
            {
                return response.Data;
            }
            // Return an empty array
            return new byte[0];
        }
    }
}
