using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// A raw CAN frame keeps its bus, id and payload; its type is stored as the frame's
    /// received flag (1 for a received frame, 0 for a transmitted one).
    /// </summary>
    internal class RawCanPacketToSqlRaceRawCanMapper : IRawCanPacketToSqlRaceRawCanMapper
    {
        private readonly ILogger logger;
        private readonly ITimestampMapper timestampMapper;

        public RawCanPacketToSqlRaceRawCanMapper(ILogger logger, ITimestampMapper timestampMapper)
        {
            this.logger = logger;
            this.timestampMapper = timestampMapper;
        }

        public ISqlRaceDto Map(string dataSource, string sessionKey, RawCanData packet)
        {
            if (packet.Bus > ushort.MaxValue)
            {
                logger.Warning($"CAN bus {packet.Bus} does not fit a session bus id.");
            }

            var received = packet.CanType == CanType.Transmit ? (byte)0 : (byte)1;
            return new SqlRaceRawCanDto(timestampMapper.ToSqlRaceTime(packet.Timestamp), received, (ushort)packet.Bus,
                packet.CanId, packet.Payload, dataSource, sessionKey);
        }
    }
}
