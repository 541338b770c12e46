/*
 * Maps one raw CAN packet to a single writer record for the given data source and session key.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface IRawCanPacketToSqlRaceRawCanMapper
    {
        ISqlRaceDto Map(string dataSource, string sessionKey, RawCanData packet);
    }
}
