/*
 * Wraps a converted packet together with the data source, session key and stream name copied from
 * the received packet DTO it came from.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;

internal class PacketContainer<TPacket> : IPacketContainer<TPacket>
{
    public PacketContainer(IReceivedPacketDto packetDto, TPacket packet)
    {
        DataSource = packetDto.DataSource;
        SessionKey = packetDto.SessionKey;
        // Type is the name of the type argument, not of anything in the DTO, so
        // PacketContainer<SynchroData> reports SynchroData.
        Type = typeof(TPacket).Name;
        Packet = packet;
        StreamName = packetDto.Stream;
    }

    public TPacket Packet { get; }
    public string DataSource { get; }
    public string SessionKey { get; }
    public string Type { get; }
    public string StreamName { get; }
}
