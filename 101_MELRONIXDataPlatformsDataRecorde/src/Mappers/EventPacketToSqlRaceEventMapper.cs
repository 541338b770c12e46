using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// An event occurrence is written under its definition's id and group with the raw values.
    /// </summary>
    internal class EventPacketToSqlRaceEventMapper : IEventPacketToSqlRaceEventMapper
    {
        private readonly ILogger logger;
        private readonly ITimestampMapper timestampMapper;

        public EventPacketToSqlRaceEventMapper(ILogger logger, ITimestampMapper timestampMapper)
        {
            this.logger = logger;
            this.timestampMapper = timestampMapper;
        }

        /// <summary>
        /// The definition supplies the id and the group name; eventIdentifier is used only in the
        /// debug log.
        /// </summary>
        public ISqlRaceDto Map(string dataSource, string sessionKey, EventData packet, string eventIdentifier, EventDefinition eventDefinition)
        {
            logger.Debug($"Event {eventIdentifier} at {packet.Timestamp}.");
            // ToArray copies the raw values, so later changes to the packet's list do not reach
            // the dto.
            return new SqlRaceEventDto(eventDefinition.EventDefinitionId, eventDefinition.GroupName,
                timestampMapper.ToSqlRaceTime(packet.Timestamp), packet.RawValues.ToArray(), dataSource, sessionKey);
        }
    }
}
