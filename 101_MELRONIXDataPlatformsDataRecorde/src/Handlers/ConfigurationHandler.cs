/*
 * Collects configuration packets, reassembles split ones and reports each outcome through the
 * ConfigurationProcessed event. Handle only queues a packet on an auto-start buffer that is given
 * this handler as its consumer. Consume then does the work: it merges partial packets in a cache
 * keyed by configuration id and registers the packet's groups in the shared definition repository.
 * It then rejects the packet, asks for a retry or runs the config processor. Groups are registered
 * before the missing-group check, so groups sent in the same packet as their parameters and events
 * already count as available.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using System.Collections.Concurrent;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers
{
    internal class ConfigurationHandler : IConfigurationPacketHandler, IBufferConsumer<IPacketContainer<ConfigurationData>>
    {
        /// <summary>
        /// Raised once for each consumed packet with a rejected, retry or processing result;
        /// Consume reports only through this event.
        /// </summary>
        public event EventHandler<ConfigurationProcessedEventArgs> ConfigurationProcessed;
        
        private readonly IConfigDefinitionRepository configDefinitionRepository;
        private readonly IConfigProcessor configProcessor;
        private readonly ILogger logger;
        /// <summary>
        /// Partial packets being merged, keyed by configuration id with null mapped to an empty
        /// string; entries stay after completion and are removed only by ClearCache.
        /// </summary>
        private readonly ConcurrentDictionary<string, ExpandableConfigurationData> configurationDataCache = new ConcurrentDictionary<string, ExpandableConfigurationData>();
        private readonly AutoStartBuffer<IPacketContainer<ConfigurationData>> configurationBuffer;

        public ConfigurationHandler(IConfigDefinitionRepository configDefinitionRepository, IConfigProcessor configProcessor, ILogger logger)
        {
            this.configDefinitionRepository = configDefinitionRepository;
            this.configProcessor = configProcessor;
            this.logger = logger;
            this.configurationBuffer = new AutoStartBuffer<IPacketContainer<ConfigurationData>>(this.logger, "configuration_handler_auto_start_buffer", null, this);
        }
        

        public Task Consume(IPacketContainer<ConfigurationData> packetContainer)
        {
            ConfigurationData packet = packetContainer.Packet;
            string sessionKey = packetContainer.SessionKey;
            string sourceContext = packetContainer.DataSource;
            // A partial packet is processed only once all its parts have arrived; until then each
            // part gets a rejected result, and the merged configuration replaces the packet for
            // the rest of the method.
            if (packet.PartialPacket)
            {
                ConfigurationData completedConfigurationData;
                if (!CombineCachedConfigs(packet, out completedConfigurationData) || completedConfigurationData == null)
                {
                    ConfigurationProcessed?.Invoke(this, new ConfigurationProcessedEventArgs(new PacketContainerHandleResult(sourceContext, sessionKey, HandleResultType.RejectedResult), packetContainer));
                    return Task.CompletedTask;
                }
                packet = completedConfigurationData;
            }
            
            AddGroupsToConfigDefinitionRepository(packet.Groups, sourceContext, sessionKey);
            
            // A packet with neither parameters nor events carries only groups, which were stored
            // above, so it is rejected rather than processed.
            if (CheckIfConfigPacketIsJustAGroupPacket(packet))
            {
                ConfigurationProcessed?.Invoke(this, new ConfigurationProcessedEventArgs(new PacketContainerHandleResult(sourceContext, sessionKey, HandleResultType.RejectedResult), packetContainer));
                return Task.CompletedTask;
            }
            
            // The check returns true when any event or parameter names an app whose group is not
            // yet in the repository, and such packets get a retry result.
            if (CheckIfGroupsAreAvailableInConfigRepository(packet.Events, packet.Parameters, sourceContext, sessionKey))
            {
                ConfigurationProcessed?.Invoke(this, new ConfigurationProcessedEventArgs(new PacketContainerHandleResult(sourceContext, sessionKey, HandleResultType.RetryResult), packetContainer));
                return Task.CompletedTask;
            }
            
            IReadOnlyList<ConfigResult> processingResult = configProcessor.Process(sourceContext, sessionKey, packet);
            
            // Configuration packets yield the processor's config results and an empty DTO list.
            ConfigurationProcessed?.Invoke(this, new ConfigurationProcessedEventArgs(new PacketContainerHandleResult(sourceContext, sessionKey, processingResult, new List<ISqlRaceDto>(), HandleResultType.ProcessingResult), packetContainer));
            return Task.CompletedTask;
        }

        public void ClearCache()
        {
            // Steps run in order and stop at the first exception: an ObjectDisposedException is
            // swallowed, any other is logged, and either way the remaining steps are skipped.
            try
            {
                configurationDataCache.Clear();
                configProcessor.ClearCache();
                configurationBuffer.Stop();
            }
            catch (ObjectDisposedException)
            {
                // Ignore
            }
            catch (Exception e)
            {
                logger.Error("Error clearing cache: " + e.Message);
            }
        }

        public void Handle(IPacketContainer<ConfigurationData> packet)
        {
            configurationBuffer.Write(packet);
        }

        private static bool CheckIfConfigPacketIsJustAGroupPacket(ConfigurationData packet)
        {
            return packet.Parameters.Count == 0 && packet.Events.Count == 0;
        }

        private bool CheckIfGroupsAreAvailableInConfigRepository(IEnumerable<EventDefinition> eventDefinitions,
            IEnumerable<ParameterDefinition> parameterDefinitions, string dataSource, string sessionKey)
        {
            // Lookups use data source, session and the definition's AppName, matching the group
            // Identifier used when groups are stored; Any stops at the first missing group.
            return eventDefinitions.Any(x => !configDefinitionRepository.TryGet((dataSource, sessionKey, x.AppName), out GroupDefinition eventInDefinition)) ||
                   parameterDefinitions.Any(x => !configDefinitionRepository.TryGet((dataSource, sessionKey, x.AppName), out GroupDefinition eventInDefinition));
        }
        
        private void AddGroupsToConfigDefinitionRepository(IEnumerable<GroupDefinition> groupDefinitions, string dataSource, string sessionKey)
        {
            // TrySet runs lazily inside Where for each group, so new groups are stored as the loop
            // advances, and only groups whose TrySet returned false enter the body to have their
            // subgroups merged.
            foreach (var group in groupDefinitions.Where(group =>
                         !configDefinitionRepository.TrySet((dataSource, sessionKey, group.Identifier), group)))
            {
                if (!configDefinitionRepository.TryGet((dataSource, sessionKey, group.Identifier), out GroupDefinition retrievedGroupDefinition) ||
                    retrievedGroupDefinition == null)
                {
                    logger.Error("Unable to update group " + group.Identifier + " as it does not exist in the repository.");
                    continue;
                }

                // Subgroups are appended to the stored definition and written back with TryUpdate;
                // a failed update is only logged.
                retrievedGroupDefinition.SubGroups.AddRange(group.SubGroups);

                if (!configDefinitionRepository.TryUpdate((dataSource, sessionKey, group.Identifier), retrievedGroupDefinition))
                {
                    logger.Error("Unable to update group " + group.Identifier);
                }
            }
        }
        
        /// <summary>
        /// Returns true with a merged configuration once the count of parts seen reaches the
        /// TotalPacketNumber taken from the first part, ignoring each part's own PacketNumber. With
        /// a total of 3 the counter goes 0 to 1, 1 to 2, 2 to 3, and only the third call returns
        /// true; a total of 0 completes on the first call. Later parts with the same id keep the
        /// counter at the total, so each returns true again with its items added.
        /// </summary>
        private bool CombineCachedConfigs(ConfigurationData packet, out ConfigurationData completedConfigurationData)
        {
            var configId = packet.ConfigurationId ?? "";

            if (!configurationDataCache.TryGetValue(configId, out var combinedEventData))
            {
                // A new entry starts with empty lists and a counter of 0.
                combinedEventData = new ExpandableConfigurationData(packet.ConfigurationId, [], [], [],packet.PartialPacket, 0, packet.TotalPacketNumber);
                configurationDataCache.TryAdd(configId, combinedEventData);
            }
            
            combinedEventData.Parameters.AddRange(packet.Parameters);
            combinedEventData.Events.AddRange(packet.Events);
            combinedEventData.Groups.AddRange(packet.Groups);

            if (combinedEventData.PacketNumber < combinedEventData.TotalPacketNumber)
            {
                combinedEventData.PacketNumber++;
            }

            if (combinedEventData.PacketNumber != combinedEventData.TotalPacketNumber)
            {
                completedConfigurationData = null;
                return false;
            }
            
            // Ordinal sorting by identifier gives the same order whatever order the parts arrived
            // in.
            combinedEventData.Parameters.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));
            combinedEventData.Events.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));
            combinedEventData.Groups.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));

            // The partial flag and packet numbers come from the last part, so the result still has
            // PartialPacket set.
            completedConfigurationData = new ConfigurationData(combinedEventData.ConfigurationId, combinedEventData.Parameters, combinedEventData.Events, combinedEventData.Groups, packet.PartialPacket, packet.PacketNumber, packet.TotalPacketNumber);
            
            return true;
        }
    }
}
