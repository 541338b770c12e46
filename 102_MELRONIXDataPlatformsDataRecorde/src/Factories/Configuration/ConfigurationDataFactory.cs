/*
 * Builds the recorder's ConfigurationData from an OpenData configuration packet. Every parameter,
 * event and group definition passes through its own injected factory, and the config id and
 * partial-packet fields are copied across.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MA.Streaming.OpenData;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;

internal class ConfigurationDataFactory : IConfigurationDataFactory
{
    private readonly IEventDefinitionFactory eventDefinitionFactory;
    private readonly IParameterDefinitionFactory parameterDefinitionFactory;
    private readonly IGroupDefinitionFactory groupDefinitionFactory;

    public ConfigurationDataFactory(IEventDefinitionFactory eventDefinitionFactory, IParameterDefinitionFactory parameterDefinitionFactory, IGroupDefinitionFactory groupDefinitionFactory)
    {
        this.eventDefinitionFactory = eventDefinitionFactory;
        this.parameterDefinitionFactory = parameterDefinitionFactory;
        this.groupDefinitionFactory = groupDefinitionFactory;
    }

    public ConfigurationData Create(ConfigurationPacket packet)
    {
        // Each ToList runs its conversion at once, so an unmapped data type or event priority
        // throws here and no ConfigurationData is returned. Lists are passed in the order
        // parameters, events, groups, and PartialPacket, PacketNumber and TotalPacketNumber are
        // passed through unchanged.
        return new ConfigurationData(packet.ConfigId, packet.ParameterDefinitions.Select(parameterDefinitionFactory.Create).ToList(), packet.EventDefinitions.Select(eventDefinitionFactory.Create).ToList(), packet.GroupDefinitions.Select(groupDefinitionFactory.Create).ToList(), packet.PartialPacket, packet.PacketNumber, packet.TotalPacketNumber);
    }
}
