using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// Row r of the packet, at timestamp r, holds one sample of each parameter in order: it becomes
    /// one row item over all the channels.
    /// </summary>
    internal class RowPacketToSqlRaceParameterMapper : IRowPacketToSqlRaceParameterMapper
    {
        private readonly ILogger logger;
        private readonly ITimestampMapper timestampMapper;

        public RowPacketToSqlRaceParameterMapper(ILogger logger, ITimestampMapper timestampMapper)
        {
            this.logger = logger;
            this.timestampMapper = timestampMapper;
        }

        public IReadOnlyList<ISqlRaceDto> Map(string dataSource, string sessionKey, RowData packet, IReadOnlyList<string> parameterList, IReadOnlyList<uint> channelIds)
        {
            var result = new List<ISqlRaceDto>(packet.SampleRows.Count);
            var rows = Math.Min(packet.SampleRows.Count, packet.Timestamps.Count);
            for (var r = 0; r < rows; r++)
            {
                var values = SampleBytes.Values(packet.SampleRows[r]);
                if (values.Length != channelIds.Count)
                {
                    // A row that does not hold one sample per channel cannot be told apart; it is dropped.
                    logger.Warning($"Row {r} has {values.Length} samples for {channelIds.Count} channels and is not written.");
                    continue;
                }

                result.Add(new SqlRaceRowDto(channelIds, timestampMapper.ToSqlRaceTime(packet.Timestamps[r]),
                    SampleBytes.ToBytes(values), 0, dataSource, sessionKey));
            }

            return result;
        }
    }
}
