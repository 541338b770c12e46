using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MA.Streaming.OpenData;
using CanType = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.CanType;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class RawCanDataFactory : IRawCanDataFactory
{
    /// <summary>
    /// Any CAN type other than Fd is recorded as classic CAN. The payload is copied into a new byte
    /// array.
    /// </summary>
    public RawCanData Create(RawCANDataPacket packet)
    {
        return new RawCanData(packet.Timestamp, packet.Bus, packet.CanId, packet.Payload.ToByteArray(),
            packet.Type == global::MA.Streaming.OpenData.CanType.Fd ? CanType.Fd : CanType.Can);
    }
}
