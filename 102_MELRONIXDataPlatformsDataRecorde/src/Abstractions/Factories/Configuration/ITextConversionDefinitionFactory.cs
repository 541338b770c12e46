using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

/// <summary>
/// Converts a streamed TextConversionDefinition into the recorder's TextConversionDefinition.
/// </summary>
internal interface ITextConversionDefinitionFactory
{
    TextConversionDefinition Create(MA.Streaming.OpenData.TextConversionDefinition textConversionDefinition);
}
