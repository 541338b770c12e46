/*
 * Immutable envelope that carries one packet with its data source, session key, type label and
 * stream name, all set once in the constructor and exposed read-only.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts
{
    internal class PacketContainer<TPacket> : IPacketContainer<TPacket>
    {
        public PacketContainer(string dataSource, string sessionKey, string type, TPacket packet, string streamName)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Type = type;
            Packet = packet;
            StreamName = streamName;
        }

        public TPacket Packet { get; }

        public string DataSource { get; }

        public string SessionKey { get; }

        public string Type { get; }
        public string StreamName { get; }
    }
}
