/*
 * Maps one event packet to a single writer record, given its event identifier and the SQL Race
 * event definition supplied by the caller.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface IEventPacketToSqlRaceEventMapper
    {
        ISqlRaceDto Map(string dataSource, string sessionKey, EventData packet, string eventIdentifier, EventDefinition eventDefinition);
    }
}
