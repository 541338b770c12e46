/*
 * Relays local session changes to remote clients that subscribe to those sessions. On construction
 * the class subscribes handlers to the event aggregator for entity add and remove events, session
 * state, identifier, information, detail and combine events, and configuration additions. Each
 * handler looks up the remote subscribers for the session's key and connection string, wraps the
 * payload in a message and sends it through the server channel. Configuration metadata is first
 * resolved to a full configuration set through a repository for that connection, and is then sent
 * once per subscription, tagged with that subscriber's user name.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using ServerMETypes = PRIDETIX.SqlRace.Domain.Remoting.Messages.ItemActionType;
using ServerMETypes2 = PRIDETIX.SqlRace.Messaging.Interface.MessageEntityType;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// Nothing outside this class calls the private senders; they run only through the event
    /// subscriptions made in the constructor, plus the public SendEntityMessage overload.
    /// </summary>
    internal class ServerMessageSender
    {
        private readonly IServerChannel serverChannel;
        private readonly IConnectionManager localConnectionManager;
        private readonly ISessionSubscriptionManager sessionSubscriptionManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Passed to every Subscribe call, so all handlers run under the single threading choice
        /// made at construction.
        /// </summary>
        private readonly ThreadOption threadOption;
        /// <summary>
        /// Used only by GetPath, which builds configuration identifiers when configuration sets are
        /// stored as filestream.
        /// </summary>
        private readonly IRootPathFolderMapperInternal rootPathFolderMapper;

        public ServerMessageSender(IServerChannel serverChannel, IConnectionManager localConnectionManager, ISessionSubscriptionManager sessionSubscriptionManager,
                                    IEventAggregator eventAggregator, ThreadOption threadOption)
        {
            this.serverChannel = serverChannel;
            this.localConnectionManager = localConnectionManager;
            this.sessionSubscriptionManager = sessionSubscriptionManager;
            this.eventAggregator = eventAggregator;
            this.threadOption = threadOption;
            // Resolved from the service locator during construction, so a registration for
            // IRootPathFolderMapperInternal must exist before any instance is created.
            this.rootPathFolderMapper = ServiceLocator.GetInstance<IRootPathFolderMapperInternal>();

            // Runs last, after every field is assigned, because the handlers it registers read
            // these fields. Each instance registers its own handlers, so two instances on one
            // aggregator would each send every message.
            HookupEvents();
        }

        /// <summary>
        /// Each entity type gets a pair of subscriptions: its added event maps to
        /// ItemActionType.Add and its removed event to ItemActionType.Remove, both with that type's
        /// MessageEntityType. The payload is always keyed by a SessionIndexer, which carries the
        /// session key and connection string used to find subscribers.
        /// </summary>
        private void HookupEvents()
        {
            // For example, an added ErrorDefinition for a session becomes an
            // EntityMessage<ErrorDefinition> holding one item, with Add and
            // ErrorDefinitionMessage, sent to that session's remote subscribers.
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, ErrorDefinition>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.ErrorDefinitionMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, ErrorDefinition>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.ErrorDefinitionMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, ErrorData>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.ErrorDataMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, ErrorData>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.ErrorDataMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, Event>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.EventDataMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, Event>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.EventDataMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, Lap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.LapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, Lap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.LapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.LinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.LinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, BilinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.BilinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, BilinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.BilinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LapLinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.LapLinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LapLinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.LapLinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LapBilinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.LapBilinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LapBilinearMap>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.LapBilinearMapMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, Marker>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.MarkerMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, Marker>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.MarkerMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LapConstant>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.LapConstantMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LapConstant>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.LapConstantMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, Constant>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.ConstantMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, Constant>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.ConstantMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LapDataItem>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.LapDataItemMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LapDataItem>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.LapDataItemMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, SessionDataItem>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.SessionDataItemMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, SessionDataItem>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.SessionDataItemMessage), this.threadOption);
            // Session-level changes unpack the key-value payload into the session indexer and the
            // new value before the message is built.
            this.eventAggregator.GetEvent<SessionStatusChangedEvent<KeyValuePair<SessionIndexer, SessionState>>>().Subscribe(pair => this.SendStatusChangedMessage(pair.Key, pair.Value), this.threadOption);
            this.eventAggregator.GetEvent<SessionIdentifierChangedEvent<KeyValuePair<SessionIndexer, string>>>().Subscribe(pair => this.SendIdentifierChangedMessage(pair.Key, pair.Value), this.threadOption);
            this.eventAggregator.GetEvent<SessionInformationChangedEvent<SessionInformationChangedArgs>>().Subscribe(this.SendSessionInformationChangedMessage, this.threadOption);
            // There are two configuration subscriptions. Metadata goes through the overload that
            // looks up the full set in the repository, while a full ConfigurationSet goes straight
            // to the per-subscriber send. The overload is picked from the static type of
            // configuration.Value.
            this.eventAggregator.GetEvent<SessionConfigurationAddedEvent<KeyValuePair<SessionIndexer, ConfigurationSetMetaData>>>().Subscribe(configuration => this.SendSessionConfigurationAddedMessage(configuration.Key, configuration.Value), this.threadOption);
            this.eventAggregator.GetEvent<SessionConfigurationAddedEvent<KeyValuePair<SessionIndexer, ConfigurationSet>>>().Subscribe(configuration => this.SendSessionConfigurationAddedMessage(configuration.Key, configuration.Value), this.threadOption);
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, CanInstance>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Add, ServerMETypes2.CanDataMessage), this.threadOption);
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, CanInstance>>>().Subscribe(pair => this.SendEntityMessage(pair, ServerMETypes.Remove, ServerMETypes2.CanDataMessage), this.threadOption);
            this.eventAggregator.GetEvent<SessionDetailChangedEvent<KeyValuePair<SessionIndexer, KeyValuePair<string, string>>>>().Subscribe(pair => this.SendSessionDetailChangedMessage(pair.Key, pair.Value), this.threadOption);
            // Combined sessions are sent to the subscribers of the parent session, not of the
            // child sessions.
            this.eventAggregator.GetEvent<SessionCombinedEvent>().Subscribe(args => this.SendSessionCombinedMessage(args), this.threadOption);
        }

        /// <summary>
        /// Subscribers are found from the parent session key and connection string in the event
        /// arguments, and the arguments are passed whole to the message.
        /// </summary>
        private void SendSessionCombinedMessage(SessionCombinedArgs args)
        {
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(args.ParentSessionKey, args.ConnectionString);
            var message = new SessionCombinedMessage(args);
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }

        /// <summary>
        /// Sends the information change to the subscribers of the session named in the arguments.
        /// </summary>
        private void SendSessionInformationChangedMessage(SessionInformationChangedArgs args)
        {
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(args.SessionKey, args.ConnectionString);
            var message = new SessionInformationChangedMessage(args);
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }

        /// <summary>
        /// The message holds only the session key and the new identifier; the connection string is
        /// used only to find subscribers.
        /// </summary>
        private void SendIdentifierChangedMessage(SessionIndexer sessionIndexer, string identifier)
        {
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(sessionIndexer.SessionKey, sessionIndexer.ConnectionString);
            var message = new SessionIdentifierChangedMessage(sessionIndexer.SessionKey, identifier);
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }

        /// <summary>
        /// The changed detail is passed on as a single key-value pair of strings.
        /// </summary>
        private void SendSessionDetailChangedMessage(SessionIndexer sessionIndexer, KeyValuePair<string,string> sessionDetailItem)
        {
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(sessionIndexer.SessionKey, sessionIndexer.ConnectionString);
            var message = new SessionDetailChangedMessage(sessionIndexer.SessionKey, sessionDetailItem);
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }

        /// <summary>
        /// Turns configuration metadata into a full configuration set and sends it. It returns
        /// without sending when there are no remote subscriptions, when the set can't be found, or
        /// when no identifier is found for the storage type.
        /// </summary>
        private void SendSessionConfigurationAddedMessage(SessionIndexer sessionIndexer, ConfigurationSetMetaData configSetMeta)
        {
            // The list is built only to check whether anyone is subscribed. The early return skips
            // the connection context, repository and version work when there is no remote
            // subscriber; the overload below queries the subscriptions again.
            var remoteSubscriptionsCache = this.sessionSubscriptionManager.GetRemoteSubscriptionsForSession(sessionIndexer.SessionKey, sessionIndexer.ConnectionString).ToList();
            if (remoteSubscriptionsCache.Count <= 0)
                return;

            // The repository is resolved for the local connection context of this session's
            // connection string, so lookups go to that session's database.
            var databaseConnection = new DatabaseConnectionInformation(sessionIndexer.ConnectionString);

            var connectionContext = this.localConnectionManager.GetConnectionContext(databaseConnection);
            var configRepository = ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(connectionContext);

            // System.Version parses the database version string and throws on a malformed value,
            // so the exception leaves the handler before anything is sent.
            var databaseVersion = new System.Version(connectionContext.DatabaseVersion);
            // The database version decides where configuration sets are stored, which in turn
            // decides how the lookup identifier is formed.
            var configurationSetStorage = CompatibilityChecker.ConfigurationSetStorageLocation(databaseVersion);

            // Stays empty if the storage location matches none of the cases, and is then passed to
            // FindByIdentifier as is.
            string configIdentifier = string.Empty;
            switch (configurationSetStorage)
            {
                case ConfigurationSetStorage.Filestream:
                    // Filestream storage looks the set up by a session-qualified path instead of
                    // the bare identifier.
                    configIdentifier = GetPath(sessionIndexer.SessionKey, configSetMeta.Identifier);
                    break;
                // Both database table storage kinds use the metadata identifier unchanged.
                case ConfigurationSetStorage.DatabaseTable:
                    configIdentifier = configSetMeta.Identifier;
                    break;
                case ConfigurationSetStorage.DatabaseStreamTable:
                    configIdentifier = configSetMeta.Identifier;
                    break;
            }

            var configSet = configRepository.FindByIdentifier(configIdentifier);

            // A set that isn't found is dropped without logging or sending.
            if (configSet == null)
                return;

            // The metadata's offset is applied to the set before it is handed on, so subscribers
            // receive the set with that offset applied.
            configSet.ApplyChannelOffset(configSetMeta.Offset);
            this.SendSessionConfigurationAddedMessage(sessionIndexer, configSet);
        }

        /// <summary>
        /// Builds the filestream lookup key as the session key's string form, a tilde, then the
        /// mapped folder path. For example, a key that formats as "S1" and a path "P" give "S1~P".
        /// The mapper is called with null as its middle argument.
        /// </summary>
        private string GetPath(SessionKey sessionKey, string identifier)
        {
            var path = rootPathFolderMapper.Find(sessionKey, null, identifier);
            return $"{sessionKey}~{path}";
        }
        /// <summary>
        /// Sends one configuration message to each remote subscription instead of a single batch
        /// send. The message is built once with an empty user name.
        /// </summary>
        private void SendSessionConfigurationAddedMessage(SessionIndexer sessionIndexer, ConfigurationSet configSet)
        {
            var remoteSubscriptionsCache = this.sessionSubscriptionManager.GetRemoteSubscriptionsForSession(sessionIndexer.SessionKey, sessionIndexer.ConnectionString).ToList();
            // The message is built once from the set's parameters, groups, conversions, channels
            // and definitions and is reused for every subscription.
            var message = new SessionConfigurationMessage(string.Empty, sessionIndexer.ConnectionString, configSet.Key,
                configSet.Parameters, configSet.ApplicationGroups, configSet.AllParameterGroups, configSet.Conversions,
                configSet.Channels, configSet.EventDefinitions, configSet.ErrorDefinitions);

            foreach (var subscription in remoteSubscriptionsCache)
            {
                // Because the same message object is reused, this assignment sets the user name in
                // place for the current subscription's send, replacing the previous subscriber's.
                message.UserName = subscription.UserName;
                serverChannel.SendMessage(subscription.ClientId, message);
                // Logs each send at debug level with the set identifier, user name, session and
                // the message's string form.
                Log.Debug(sessionIndexer.SessionKey, "ServerMessageSender:SendSessionConfigurationAddedMessage: config set {0}, UserName:{1}, Session:{2}; [{3}]", configSet.Identifier, subscription.UserName, sessionIndexer.SessionKey, message.ToString());
            }
        }

        /// <summary>
        /// Wraps the single entity in a one-item list, since EntityMessage carries a list of
        /// entities.
        /// </summary>
        private void SendEntityMessage<T>(KeyValuePair<SessionIndexer, T> pair, ServerMETypes actionType, ServerMETypes2 messageEntityType)
        {
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(pair.Key.SessionKey, pair.Key.ConnectionString);
            var message = new EntityMessage<T>(pair.Key.SessionKey, pair.Key.ConnectionString, new List<T> { pair.Value }, actionType, messageEntityType);
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }

        private void SendStatusChangedMessage(SessionIndexer sessionIndexer, SessionState sessionState)
        {
            // The trailing extra semicolon is an empty statement and has no effect.
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(sessionIndexer.SessionKey, sessionIndexer.ConnectionString); ;
            var message = new SessionStatusChangedMessage(sessionIndexer.SessionKey, sessionState);
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }

        /// <summary>
        /// Forwards an already built entity message to the session's remote subscribers except the
        /// client with exceptClientId. The message's MessageKey is used as the session key for the
        /// subscriber lookup.
        /// </summary>
        public void SendEntityMessage<T>(EntityMessage<T> message, Guid exceptClientId)
        {
            // The Where filter compares subscriber IDs with exceptClientId, so only that one
            // client is left out; if it is not subscribed, everyone subscribed receives the
            // message.
            var remoteSubscribers = this.sessionSubscriptionManager.GetRemoteSubscribersForSession(message.MessageKey, message.ConnectionString).Where(subscriber => subscriber != exceptClientId).ToList();
            this.serverChannel.SendMessage(remoteSubscribers, message);
        }
    }
}
