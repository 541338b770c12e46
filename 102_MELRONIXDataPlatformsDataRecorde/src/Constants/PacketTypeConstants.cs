/*
 * Names each OpenData packet type by its class name with the word Packet removed. For example,
 * PeriodicDataPacket gives PeriodicData, EventPacket gives Event and StreamStartedPacket gives
 * StreamStarted.
 */
using MA.Streaming.OpenData;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Constants
{
    internal static class PacketTypeConstants
    {
        /// <summary>
        /// nameof ties each name to the class at compile time, so renaming a packet type also
        /// changes its constant. Replace removes every occurrence of Packet, not only a trailing
        /// one. RawCANDataPacket gives RawCANData and keeps its capitals, even though the field is
        /// spelled RawCanType.
        /// </summary>
        public static readonly string PeriodicType = nameof(PeriodicDataPacket).Replace("Packet", string.Empty);
        public static readonly string RowType = nameof(RowDataPacket).Replace("Packet", string.Empty);
        public static readonly string SynchroType = nameof(SynchroDataPacket).Replace("Packet", string.Empty);
        public static readonly string EventType = nameof(EventPacket).Replace("Packet", string.Empty);
        public static readonly string ErrorType = nameof(ErrorPacket).Replace("Packet", string.Empty);
        public static readonly string MarkerType = nameof(MarkerPacket).Replace("Packet", string.Empty);
        public static readonly string EndOfSessionType = nameof(EndOfSessionPacket).Replace("Packet", string.Empty);
        public static readonly string ConfigurationType = nameof(ConfigurationPacket).Replace("Packet", string.Empty);
        public static readonly string RawCanType = nameof(RawCANDataPacket).Replace("Packet", string.Empty);
        public static readonly string StreamStartedType = nameof(StreamStartedPacket).Replace("Packet", string.Empty);
        public static readonly string StreamStoppedType = nameof(StreamStoppedPacket).Replace("Packet", string.Empty);
    }
}
