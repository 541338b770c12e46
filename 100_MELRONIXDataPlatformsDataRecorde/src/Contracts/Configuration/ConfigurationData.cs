/*
 * Bundles one configuration's parameter, event and group definitions under an identifier. Optional
 * fields number the packet when a configuration is sent in parts.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    public class ConfigurationData
    {
        public readonly string ConfigurationId;
        public readonly IReadOnlyList<ParameterDefinition> Parameters;
        public readonly IReadOnlyList<EventDefinition> Events;
        public readonly IReadOnlyList<GroupDefinition> Groups;
        /// <summary>
        /// Defaults to false, with both counts zero, when the caller sends the configuration whole.
        /// </summary>
        public readonly bool PartialPacket;
        public readonly uint PacketNumber;
        public readonly uint TotalPacketNumber;

        /// <summary>
        /// Stores each list by reference as given, with no copying and no null checks.
        /// </summary>
        public ConfigurationData(string configurationId,
            IReadOnlyList<ParameterDefinition> parameters,
            IReadOnlyList<EventDefinition> events,
            IReadOnlyList<GroupDefinition> groups,
            bool partialPacket = false,
            uint packetNumber = 0,
            uint totalPacketNumber = 0)
        {
            ConfigurationId = configurationId;
            Parameters = parameters;
            Events = events;
            Groups = groups;
            PartialPacket = partialPacket;
            PacketNumber = packetNumber;
            TotalPacketNumber = totalPacketNumber;
        }
    }
}
