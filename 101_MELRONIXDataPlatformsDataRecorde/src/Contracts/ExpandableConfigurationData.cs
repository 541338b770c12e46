/*
 * Configuration content for one configuration identifier: parameter, event and group definition
 * lists, plus a partial-packet flag and the packet number and total packet count. Every member but
 * PacketNumber is a readonly field fixed in the constructor.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using EventDefinition = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.EventDefinition;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class ExpandableConfigurationData
{
    public readonly string ConfigurationId;

    /// <summary>
    /// The field references are readonly, but each list is a mutable List&lt;T&gt;, so items can
    /// still be added to or removed from it after construction.
    /// </summary>
    public readonly List<ParameterDefinition> Parameters;

    public readonly List<EventDefinition> Events;

    public readonly List<GroupDefinition> Groups;

    public readonly bool PartialPacket;

    public readonly uint TotalPacketNumber;

    public ExpandableConfigurationData(
        string configurationId,
        List<ParameterDefinition> parameters,
        List<EventDefinition> events,
        List<GroupDefinition> groups,
        bool partialPacket,
        uint packetNumber,
        uint totalPacketNumber)
    {
        this.ConfigurationId = configurationId;
        this.Parameters = parameters;
        this.Events = events;
        this.Groups = groups;
        this.PartialPacket = partialPacket;
        this.PacketNumber = packetNumber;
        this.TotalPacketNumber = totalPacketNumber;
    }

    /// <summary>
    /// Unlike the other members, PacketNumber has a public setter and can be reassigned after
    /// construction; it starts as the packetNumber argument.
    /// </summary>
    public uint PacketNumber { get; set; }
}
