using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// A marker of type "Lap" is a lap trigger: its label names the lap and its value is the lap
    /// number. Any other marker is written as a marker.
    /// </summary>
    internal class MarkerPacketToSqlRaceMarkerMapper : IMarkerPacketToSqlRaceMarkerMapper
    {
        private const string LapMarkerType = "Lap";
        private readonly ITimestampMapper timestampMapper;

        public MarkerPacketToSqlRaceMarkerMapper(ITimestampMapper timestampMapper)
        {
            this.timestampMapper = timestampMapper;
        }

        public ISqlRaceDto Map(string dataSource, string sessionKey, MarkerData packet)
        {
            var timestamp = timestampMapper.ToSqlRaceTime(packet.Timestamp);
            if (string.Equals(packet.Type, LapMarkerType, StringComparison.OrdinalIgnoreCase))
            {
                return new SqlRaceLapDto(packet.Label, (short)packet.Value, timestamp, true, LapTriggerConstants.Default,
                    dataSource, sessionKey);
            }

            return new SqlRaceMarkerDto(packet.Label, timestamp, dataSource, sessionKey);
        }
    }
}
