using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Repositories
{
    /// <summary>
    /// Caches channels, event and error definitions of one session. A channel or event definition
    /// not cached is looked up in the session itself (a reused configuration set registers none
    /// here) and cached once found.
    /// </summary>
    internal class SqlRaceSessionConfig : ISqlRaceSessionConfig
    {
        private readonly IClientSessionWrapper clientSessionWrapper;
        private readonly ConcurrentDictionary<(string dataSource, string sessionKey, string group, uint channelId, ValueItemType channelIndex), Channel> channels = new();
        private readonly ConcurrentDictionary<(string dataSource, string sessionKey, string group), EventDefinition> eventDefinitions = new();
        private readonly ConcurrentDictionary<(string dataSource, string sessionKey, string group), ErrorDefinitionDto> errorDefinitionDtos = new();

        public SqlRaceSessionConfig(IClientSessionWrapper clientSessionWrapper)
        {
            this.clientSessionWrapper = clientSessionWrapper;
        }

        /// <summary>
        /// The fourth key element is the channel interval (0 for row and synchro channels).
        /// </summary>
        public bool TryGetChannel((string dataSource, string sessionKey, string group, uint channelId, ValueItemType channelIndex) key, out Channel channel)
        {
            // The cache is tried first; the session is searched only on a miss.
            if (channels.TryGetValue(key, out channel))
            {
                return true;
            }

            // The group names the parameter; its channel is the one whose interval equals the
            // key's channelId and whose data source fits the item type.
            if (clientSessionWrapper.GetParameterOrDefault(key.group) is ChannelBasedParameter parameter)
            {
                channel = parameter.Channels.OfType<Channel>()
                    .FirstOrDefault(c => c.Interval == key.channelId && Matches(c.DataSource, key.channelIndex));
                if (channel != null)
                {
                    // Cached so later lookups of this key skip the session search.
                    channels[key] = channel;
                    return true;
                }
            }

            channel = null;
            return false;
        }

        public bool TryGetEventDefinition((string dataSource, string sessionKey, string group) key, out EventDefinition eventDefinition)
        {
            if (eventDefinitions.TryGetValue(key, out eventDefinition))
            {
                return true;
            }

            // The session is searched for an event definition whose key equals the group.
            eventDefinition = clientSessionWrapper.GetEventDefinitionOrDefault(key.group);
            if (eventDefinition == null)
            {
                return false;
            }

            eventDefinitions[key] = eventDefinition;
            return true;
        }

        /// <summary>
        /// Error definitions have no session fallback: only those set here are found.
        /// </summary>
        public bool TryGetErrorDefinitionDto((string dataSource, string sessionKey, string eventKey) key, out ErrorDefinitionDto errorDefinitionDto)
        {
            return errorDefinitionDtos.TryGetValue(key, out errorDefinitionDto);
        }

        public void SetChannel((string dataSource, string sessionKey, string group, uint channelId, ValueItemType channelIndex) key, Channel channel)
        {
            channels[key] = channel;
        }

        public void SetEventDefinition((string dataSource, string sessionKey, string group) key, EventDefinition eventDefinition)
        {
            eventDefinitions[key] = eventDefinition;
        }

        public void SetErrorDefinitionDto((string dataSource, string sessionKey, string group) key, ErrorDefinitionDto errorDefinitionDto)
        {
            errorDefinitionDtos[key] = errorDefinitionDto;
        }

        /// <summary>
        /// After clearing, channels and event definitions are found again through the session, but
        /// error definitions stay absent until set again.
        /// </summary>
        public void ClearCache()
        {
            channels.Clear();
            eventDefinitions.Clear();
            errorDefinitionDtos.Clear();
        }

        /// <summary>
        /// Error items live in row-data channels; an item type not listed never matches, so its
        /// channel lookup ends in false.
        /// </summary>
        private static bool Matches(ChannelDataSourceType dataSource, ValueItemType itemType)
        {
            return itemType switch
            {
                ValueItemType.Periodic => dataSource == ChannelDataSourceType.Periodic,
                ValueItemType.Row or ValueItemType.Error => dataSource == ChannelDataSourceType.RowData,
                ValueItemType.Synchro => dataSource == ChannelDataSourceType.Synchro,
                _ => false
            };
        }
    }
}
