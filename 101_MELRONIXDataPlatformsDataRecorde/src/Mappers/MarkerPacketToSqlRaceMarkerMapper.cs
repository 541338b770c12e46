using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// A marker of type "Lap Trigger" is a lap: its label names the lap, its value is the lap number
    /// and its source the trigger source (the default trigger when the source is no number). Any
    /// other marker is written as a marker.
    /// </summary>
    internal class MarkerPacketToSqlRaceMarkerMapper : IMarkerPacketToSqlRaceMarkerMapper
    {
        private const string LapMarkerType = "Lap Trigger";
        private readonly ITimestampMapper timestampMapper;

        public MarkerPacketToSqlRaceMarkerMapper(ITimestampMapper timestampMapper)
        {
            this.timestampMapper = timestampMapper;
        }

        public ISqlRaceDto Map(string dataSource, string sessionKey, MarkerData packet)
        {
            var timestamp = timestampMapper.ToSqlRaceTime(packet.Timestamp);
            if (packet.Type == LapMarkerType)
            {
                var triggerSource = byte.TryParse(packet.Source, out var source) ? source : LapTriggerConstants.Default;
                return new SqlRaceLapDto(packet.Label, (short)packet.Value, timestamp, true, triggerSource, dataSource, sessionKey);
            }

            return new SqlRaceMarkerDto(packet.Label, timestamp, dataSource, sessionKey);
        }
    }
}
