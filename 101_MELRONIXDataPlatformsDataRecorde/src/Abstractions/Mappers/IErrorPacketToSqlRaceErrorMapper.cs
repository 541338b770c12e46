/*
 * Maps one error packet to a single writer record for a data source and session, using an error
 * definition supplied by the caller.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface IErrorPacketToSqlRaceErrorMapper
    {
        ISqlRaceDto Map(string dataSource, string sessionKey, ErrorData packet, ErrorDefinitionDto errorDefinition);
    }
}
