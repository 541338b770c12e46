/*
 * Implements the session configuration contract for a remote session, where CommitConfiguration is
 * the only operation that reaches the server. It builds one configuration message from the
 * configuration set and waits for the reply through the base class, so error replies surface as
 * exceptions. The loading, unlock-list and mapping operations throw NotSupportedException. Three
 * loading methods return without doing anything, and GetBinaryData returns null.
 */
using System;
using System.Collections.Generic;
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Repositories.RDA;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class RemoteSessionConfigurationRepository : RemoteRepositoryBase, ISessionConfigurationRepository
    {
        public RemoteSessionConfigurationRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters) 
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>
        /// Unlock lists cannot be added on a remote session, so both overloads throw.
        /// </summary>
        public void AddUnlockList(string checksum, uint appId)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        public void AddUnlockList(IParameterUnlockList unlockList)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        /// <summary>
        /// The message carries the set's key and all of its parameters, groups, conversions,
        /// channels, event and error definitions, preceded by two empty strings. The reply is
        /// awaited but not used, so the call returns only once the server answers, or throws on an
        /// error reply.
        /// </summary>
        public void CommitConfiguration(ConfigurationSet configSet, int sessionId, ParameterChannelGroupMapper mapper)
        {
            Log.Info((Guid)SessionContext.SessionKey, "Sending configuration for session {0}", SessionContext.SessionKey);
            var message = new SessionConfigurationMessage(string.Empty, string.Empty, configSet.Key, configSet.Parameters, configSet.ApplicationGroups, configSet.AllParameterGroups, configSet.Conversions, configSet.Channels, configSet.EventDefinitions, configSet.ErrorDefinitions);
            this.SendAndReceiveMessage(message);
        }

        public List<KeyValuePair<ConfigurationSet, uint>> LoadConfigurationSets(Dictionary<string, uint> configurationSetsWithChannelOffset)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        /// <summary>
        /// Returns at once, so a logging-configuration load on a remote session does nothing
        /// instead of failing.
        /// </summary>
        public void LoadLoggingConfigurationSets(Session session, bool loadUnlockLists)
        {
        }

        public void LoadConfigurationSets(Session session, IEnumerable<string> parametersToLoad)
        {
            throw new NotSupportedException("Loading parameters is not supported on a remote session repository");
        }

        public void PersistSessionConfigurationSetMappings(int sessionId, ConfigurationSetMetaData offset)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        /// <summary>
        /// This and LoadConfigurationForParameters do nothing on a remote session, while the
        /// LoadConfigurationSets overload that takes parameter names throws.
        /// </summary>
        public void LoadConfigurationForParameter(Session session, string parameterIdentifier)
        {
        }

        public IDictionary<string, ConfigurationSetMetaData> LoadConfigurationSets(Session session, IEnumerable<string> rowConfigurationSetIdentifiers, IEnumerable<KeyValuePair<string, uint>> loggingConfigurationSetIdentifiers)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        public void LoadLoggingConfigurationSets(Session session, Dictionary<string, uint> configSetOffsetMappings)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        public ConfigurationSetMetaData LoadRowConfigurationSet(Session session, string configSetId)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }

        public ConfigurationSetMetaData LoadLoggingConfigurationSet(Session session, string configSetId, uint channelOffset)
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }
        
        public void LoadConfigurationForParameters(Session session, List<string> parametersToLoad)
        {
        }

        /// <summary>
        /// Returns null rather than throwing, so callers must handle a missing data store.
        /// </summary>
        public BinaryDataStore GetBinaryData(string configSetIdentifier, string binaryStoreIdentifier)
        {
            return null;
        }
        
        public UnlockListDalResult GetUnlockListForSerializer()
        {
            throw new NotSupportedException("Not supported on a remote session repository");
        }
    }
}
