/*
 * Forwards add and remove requests for error definitions to a remote endpoint instead of touching
 * storage directly. Each public method calls SetupClientChannel, wraps the single entity or list
 * in an EntityMessage stamped with the session key, the action type and the error-definition
 * entity type, then sends it on the clientChannel inherited from the base class. No reply is read,
 * and nothing is returned.
 */
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Repositories.Errors;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Remote repository for the ErrorDefinition entity.
    /// </summary>
    internal class RemoteErrorDefinitionRepository : RemoteRepositoryBase, IErrorDefinitionRepository   
    {
        /// <summary>
        /// Holds no state of its own and hands all three dependencies to the base class.
        /// </summary>
        public RemoteErrorDefinitionRepository(SessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters) 
        : base (sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>Adds the specified entity.</summary>
        /// <param name="item">The entity to add.</param>
        public void Add(ErrorDefinition item)
        {
            // Runs before clientChannel is read, in all four methods.
            SetupClientChannel();
            var action = new EntityMessage<ErrorDefinition>(sessionContext.SessionKey, item, ItemActionType.Add, MessageEntityType.ErrorDefinitionMessage);

            clientChannel.SendMessage(action);
        }

        /// <summary>Removes the specified entity.</summary>
        /// <param name="item">The entity to remove.</param>
        public void Remove(ErrorDefinition item)
        {
            SetupClientChannel();
            var action = new EntityMessage<ErrorDefinition>(sessionContext.SessionKey, item, ItemActionType.Remove, MessageEntityType.ErrorDefinitionMessage);

            clientChannel.SendMessage(action);
        }

        /// <summary>
        /// Removes the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void Remove(List<ErrorDefinition> items)
        {
            SetupClientChannel();
            // The list is handed over as given, while the Add overload below copies its input with
            // ToList.
            var action = new EntityMessage<ErrorDefinition>(sessionContext.SessionKey, items, ItemActionType.Remove, MessageEntityType.ErrorDefinitionMessage);

            clientChannel.SendMessage(action);
        }

        /// <summary>Adds the specified entities.</summary>
        /// <param name="items">The items.</param>
        public void Add(IEnumerable<ErrorDefinition> items)
        {
            SetupClientChannel();
            // ToList enumerates a lazy sequence once, here, so the message holds a fixed list; a
            // null items argument throws ArgumentNullException.
            var action = new EntityMessage<ErrorDefinition>(sessionContext.SessionKey, items.ToList(), ItemActionType.Add, MessageEntityType.ErrorDefinitionMessage);

            clientChannel.SendMessage(action);
        }
    }
}
