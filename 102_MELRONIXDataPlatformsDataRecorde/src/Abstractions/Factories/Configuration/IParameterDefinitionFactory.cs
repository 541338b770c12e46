using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

/// <summary>
/// Converts a streamed ParameterDefinition into the recorder's ParameterDefinition.
/// </summary>
internal interface IParameterDefinitionFactory
{
    ParameterDefinition Create(MA.Streaming.OpenData.ParameterDefinition parameterDefinition);
}
