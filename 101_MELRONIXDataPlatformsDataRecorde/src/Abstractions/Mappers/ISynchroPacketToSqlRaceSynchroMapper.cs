/*
 * Maps a synchro packet to a list of writer records, taking the same parameter-name and channel-id
 * inputs as the periodic and row mappers.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface ISynchroPacketToSqlRaceSynchroMapper
    {
        IReadOnlyList<ISqlRaceDto> Map(string dataSource, string sessionKey, SynchroData packet, IReadOnlyList<string> parameterList, IReadOnlyList<uint> channelIds);
    }
}
