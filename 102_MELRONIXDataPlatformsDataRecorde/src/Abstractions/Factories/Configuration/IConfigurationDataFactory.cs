using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

/// <summary>
/// Converts a streamed ConfigurationPacket into the recorder's ConfigurationData.
/// </summary>
internal interface IConfigurationDataFactory
{
    ConfigurationData Create(MA.Streaming.OpenData.ConfigurationPacket packet);
}
