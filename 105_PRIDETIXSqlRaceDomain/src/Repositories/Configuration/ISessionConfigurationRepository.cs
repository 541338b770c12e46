/*
 * Loads and commits a session's configuration sets. Row configuration sets are identified by a
 * string alone. Logging configuration sets also carry a uint channel offset, which is persisted
 * per session. The interface also adds and reads unlock lists, and returns binary data by
 * configuration set and store identifier.
 */
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.RDA;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface ISessionConfigurationRepository : ISessionSpecific
    {
        void AddUnlockList(string checksum, uint appId);
        void AddUnlockList(IParameterUnlockList unlockList);
        void CommitConfiguration(ConfigurationSet configurationSet, int sessionId, ParameterChannelGroupMapper mapper);
        IDictionary<string, ConfigurationSetMetaData> LoadConfigurationSets(Session session, IEnumerable<string> rowConfigurationSetIdentifiers, IEnumerable<KeyValuePair<string, uint>> loggingConfigurationSetIdentifiers);
        void LoadLoggingConfigurationSets(Session session, bool loadUnlockLists);
        void PersistSessionConfigurationSetMappings(int sessionId, ConfigurationSetMetaData offset);
        /// <summary>
        /// This overload takes an existing map from identifier to channel offset instead of a flag
        /// for loading unlock lists.
        /// </summary>
        void LoadLoggingConfigurationSets(Session session, Dictionary<string, uint> configSetOffsetMappings);
        ConfigurationSetMetaData LoadRowConfigurationSet(Session session, string configSetId);
        ConfigurationSetMetaData LoadLoggingConfigurationSet(Session session, string configSetId, uint channelOffset);
        BinaryDataStore GetBinaryData(string configSetIdentifier, string binaryStoreIdentifier);
        UnlockListDalResult GetUnlockListForSerializer();
    }
}
