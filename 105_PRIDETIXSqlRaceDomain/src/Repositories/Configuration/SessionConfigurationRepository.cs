using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;
using PRIDETIX.SqlRace.Domain.Repositories.RDA;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using SELNEVO.RDA.Serialization.PulDeserialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The configuration of a session in its database: the configuration sets it uses, each with
    /// the offset added to its channel ids in the session, and its RDA unlock lists. Loading a set
    /// merges it into the session. The unlock lists stay in the store until exported.
    /// </summary>
    internal class SessionConfigurationRepository : ISessionConfigurationRepository
    {
        private readonly ISessionContext sessionContext;

        public SessionConfigurationRepository(ISessionContext sessionContext)
        {
            this.sessionContext = sessionContext;
        }

        public void AddUnlockList(string checksum, uint appId)
        {
            RdaDal().AddUnlockList(sessionContext.SessionKey, sessionContext.SessionId, appId, checksum);
        }

        public void AddUnlockList(IParameterUnlockList unlockList)
        {
            RdaDal().AddParameterUnlockListFor(sessionContext.SessionKey, sessionContext.SessionId, unlockList);
        }

        /// <summary>
        /// Stores the set (unless stored already) and links it to the session.
        /// </summary>
        public void CommitConfiguration(ConfigurationSet configurationSet, int sessionId, ParameterChannelGroupMapper mapper)
        {
            SetRepository().AddConfiguration(configurationSet, mapper?.NewChannelMappings, mapper?.NewGroupMappings, sessionId);
        }

        /// <summary>
        /// Loads the row sets with no channel offset and the logging sets with theirs; sets not
        /// stored are left out.
        /// </summary>
        public IDictionary<string, ConfigurationSetMetaData> LoadConfigurationSets(Session session, IEnumerable<string> rowConfigurationSetIdentifiers, IEnumerable<KeyValuePair<string, uint>> loggingConfigurationSetIdentifiers)
        {
            var loaded = new Dictionary<string, ConfigurationSetMetaData>();
            foreach (var identifier in rowConfigurationSetIdentifiers ?? Enumerable.Empty<string>())
            {
                var metaData = LoadRowConfigurationSet(session, identifier);
                if (metaData != null)
                {
                    loaded[identifier] = metaData;
                }
            }

            foreach (var identifier in loggingConfigurationSetIdentifiers ?? Enumerable.Empty<KeyValuePair<string, uint>>())
            {
                var metaData = LoadLoggingConfigurationSet(session, identifier.Key, identifier.Value);
                if (metaData != null)
                {
                    loaded[identifier.Key] = metaData;
                }
            }

            return loaded;
        }

        /// <summary>
        /// Loads every set the session is linked to, with the offset of each link.
        /// </summary>
        public void LoadLoggingConfigurationSets(Session session, bool loadUnlockLists)
        {
            var mappings = DataAccessFactory.GetInstance<ISessionConfigurationSetDal>(sessionContext).GetSessionConfigurationSetMappings(sessionContext);
            LoadLoggingConfigurationSets(session, mappings);
        }

        public void PersistSessionConfigurationSetMappings(int sessionId, ConfigurationSetMetaData offset)
        {
            var state = SetRepository().Exists(offset.Identifier, sessionId, out var configurationSetId);
            if (state == ConfigurationSetState.Exists)
            {
                DataAccessFactory.GetInstance<ISessionConfigurationSetDal>(sessionContext)
                    .AddConfigurationSetForSession(sessionId, new KeyValuePair<int, uint>(configurationSetId, offset.Offset));
            }
        }

        public void LoadLoggingConfigurationSets(Session session, Dictionary<string, uint> configSetOffsetMappings)
        {
            var sets = SetRepository().FindByIdentifiers(configSetOffsetMappings.Keys.ToList());
            foreach (var mapping in configSetOffsetMappings)
            {
                if (sets.TryGetValue(mapping.Key, out var configurationSet))
                {
                    session.MergeConfigurationSet(configurationSet, mapping.Value);
                }
            }
        }

        public ConfigurationSetMetaData LoadRowConfigurationSet(Session session, string configSetId)
        {
            return LoadLoggingConfigurationSet(session, configSetId, 0);
        }

        /// <summary>
        /// Null when no set has the identifier.
        /// </summary>
        public ConfigurationSetMetaData LoadLoggingConfigurationSet(Session session, string configSetId, uint channelOffset)
        {
            var configurationSet = SetRepository().FindByIdentifier(configSetId);
            if (configurationSet == null)
            {
                return null;
            }

            session.MergeConfigurationSet(configurationSet, channelOffset);
            return new ConfigurationSetMetaData(configurationSet.Identifier, channelOffset, configurationSet.IsPeriodicConfigSet);
        }

        /// <summary>
        /// The binary data store of the identifier, when it belongs to the configuration set.
        /// </summary>
        public BinaryDataStore GetBinaryData(string configSetIdentifier, string binaryStoreIdentifier)
        {
            var store = DataAccessFactory.GetInstance<IBinaryDataStoreFilestreamDal>(sessionContext).Read(binaryStoreIdentifier);
            return store != null && (store.ConfigurationSetId == null || store.ConfigurationSetId == configSetIdentifier) ? store : null;
        }

        public UnlockListDalResult GetUnlockListForSerializer()
        {
            return RdaDal().GetParameterUnlockListsFor(sessionContext.SessionKey, sessionContext.SessionId);
        }

        private IConfigurationSetManagerRepository SetRepository()
        {
            return ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(sessionContext.ConnectionContext);
        }

        private IRdaUnlockListDal RdaDal()
        {
            return DataAccessFactory.GetInstance<IRdaUnlockListDal>(sessionContext);
        }
    }
}
