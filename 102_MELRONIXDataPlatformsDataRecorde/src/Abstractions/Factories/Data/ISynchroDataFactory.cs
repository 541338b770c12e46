using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed SynchroDataPacket into the recorder's SynchroData.
/// </summary>
internal interface ISynchroDataFactory
{
    SynchroData Create(SynchroDataPacket packet);
}
