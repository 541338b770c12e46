/*
 * Forwards constant additions and removals for a session to a remote server. Each one becomes a
 * one-way EntityMessage tagged ConstantMessage that carries the session key and connection string;
 * no reply is awaited.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting
{
    using System.Collections.Generic;
    using Domain.Infrastructure.DataProviders;
    using Domain.Infrastructure.Performance;
    using Domain.Repositories.Interfaces;
    using Domain.Remoting.Messages;
    using Messaging.Interface;

    /// <summary>
    /// A domain constants repository that talks to a remote sqlrace server that manages the actual database.
    /// </summary>
    internal class RemoteConstantsRepository : RemoteRepositoryBase, IBinaryItemRepository<Constant>
    {
        public RemoteConstantsRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager,
            IClientMessagingCounters clientMessagingCounters)
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>
        /// Sends one message per constant, unlike the list overload of Remove, which batches every
        /// item into a single message.
        /// </summary>
        public void Add(IEnumerable<Constant> constants)
        {
            foreach (var constant in constants)
                Add(constant);
        }

        public void Add(Constant item)
        {
            var message = new EntityMessage<Constant>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.Add, MessageEntityType.ConstantMessage);
            SendMessage(message);
        }

        public void Remove(Constant item)
        {
            var message = new EntityMessage<Constant>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.Remove, MessageEntityType.ConstantMessage);
            SendMessage(message);
        }

        /// <summary>
        /// The whole list travels in one message rather than one message per item.
        /// </summary>
        public void Remove(List<Constant> items)
        {
            var message = new EntityMessage<Constant>(SessionContext.SessionKey, SessionContext.ConnectionString, items, ItemActionType.Remove, MessageEntityType.ConstantMessage);
            SendMessage(message);
        }

        /// <summary>
        /// Binary payloads cannot be fetched for constants through this repository.
        /// </summary>
        public byte[] GetBinaryData(Constant item)
        {
            throw new System.NotImplementedException("Not supported for constants");
        }
    }
}
