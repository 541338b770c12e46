/*
 * Maps a periodic packet to a list of writer records, so one packet may yield several, using the
 * caller's parameter names and channel ids.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface IPeriodicPacketToSqlRaceParameterMapper
    {
        IReadOnlyList<ISqlRaceDto> Map(string dataSource, string sessionKey, PeriodicData packet, IReadOnlyList<string> parameterList, IReadOnlyList<uint> channelIds);
    }
}
