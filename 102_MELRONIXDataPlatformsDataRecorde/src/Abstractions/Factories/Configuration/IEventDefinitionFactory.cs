using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

/// <summary>
/// Converts a streamed EventDefinition into the recorder's EventDefinition.
/// </summary>
internal interface IEventDefinitionFactory
{
    EventDefinition Create(MA.Streaming.OpenData.EventDefinition eventDefinition);
}
