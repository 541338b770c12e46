using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

/// <summary>
/// Converts a streamed GroupDefinition into the recorder's GroupDefinition.
/// </summary>
internal interface IGroupDefinitionFactory
{
    GroupDefinition Create(MA.Streaming.OpenData.GroupDefinition groupDefinition);
}
