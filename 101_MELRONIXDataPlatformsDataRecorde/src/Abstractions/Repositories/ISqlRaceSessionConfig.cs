/*
 * A per-session cache of SQL Race channels, event definitions and error definitions. Each is keyed
 * by a tuple that begins with data source and session key, and ClearCache empties the cache.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories
{
    internal interface ISqlRaceSessionConfig
    {
        /// <summary>
        /// Channel keys also carry the group, the channel id and the value item kind, so the same
        /// channel id under different kinds forms separate keys.
        /// </summary>
        bool TryGetChannel((string dataSource, string sessionKey, string group, uint channelId, ValueItemType channelIndex) key, out Channel channel);
        bool TryGetEventDefinition((string dataSource, string sessionKey, string group) key, out EventDefinition eventDefinition);
        bool TryGetErrorDefinitionDto((string dataSource, string sessionKey, string eventKey) key, out ErrorDefinitionDto errorDefinitionDto);
        void SetChannel((string dataSource, string sessionKey, string group, uint channelId, ValueItemType channelIndex) key, Channel channel);
        void SetEventDefinition((string dataSource, string sessionKey, string group) key, EventDefinition eventDefinition);
        void SetErrorDefinitionDto((string dataSource, string sessionKey, string group) key, ErrorDefinitionDto errorDefinitionDto);
        void ClearCache();
    }
}
