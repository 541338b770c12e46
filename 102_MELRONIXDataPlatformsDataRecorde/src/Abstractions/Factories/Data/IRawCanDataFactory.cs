using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed RawCANDataPacket into the recorder's RawCanData.
/// </summary>
internal interface IRawCanDataFactory
{
    RawCanData Create(RawCANDataPacket packet);
}
