using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed ErrorPacket into the recorder's ErrorData.
/// </summary>
internal interface IErrorDataFactory
{
    ErrorData Create(ErrorPacket packet);
}
