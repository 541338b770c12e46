/*
 * Maps a row packet to a list of writer records, using parameter names and channel ids supplied
 * alongside it.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface IRowPacketToSqlRaceParameterMapper
    {
        IReadOnlyList<ISqlRaceDto> Map(string dataSource, string sessionKey, RowData packet, IReadOnlyList<string> parameterList, IReadOnlyList<uint> channelIds);
    }
}
