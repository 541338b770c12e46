using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed PeriodicDataPacket into the recorder's PeriodicData.
/// </summary>
internal interface IPeriodicDataFactory
{
    PeriodicData Create(PeriodicDataPacket packet);
}
