using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed MarkerPacket into the recorder's MarkerData.
/// </summary>
internal interface IMarkerDataFactory
{
    MarkerData Create(MarkerPacket packet);
}
