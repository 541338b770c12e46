using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// Column i holds the samples of parameter i, written to synchro channel i from the packet's
    /// start time with interval i as the delta scale.
    /// </summary>
    internal class SynchroPacketToSqlRaceSynchroMapper : ISynchroPacketToSqlRaceSynchroMapper
    {
        private readonly ILogger logger;
        private readonly ITimestampMapper timestampMapper;

        public SynchroPacketToSqlRaceSynchroMapper(ILogger logger, ITimestampMapper timestampMapper)
        {
            this.logger = logger;
            this.timestampMapper = timestampMapper;
        }

        public IReadOnlyList<ISqlRaceDto> Map(string dataSource, string sessionKey, SynchroData packet, IReadOnlyList<string> parameterList, IReadOnlyList<uint> channelIds)
        {
            // The shortest of columns, intervals and channel ids bounds the loop, e.g. 4 columns,
            // 3 intervals and 5 channels write 3 dtos.
            var count = Math.Min(Math.Min(packet.SampleColumns.Count, packet.Intervals.Count), channelIds.Count);
            // Only a shortfall against the channel list is logged; surplus columns or intervals
            // are dropped without a warning.
            if (count != channelIds.Count)
            {
                logger.Warning($"Synchro packet carries {count} of {channelIds.Count} parameters; only those are written.");
            }

            var timestamp = timestampMapper.ToSqlRaceTime(packet.StartTime);
            var result = new List<ISqlRaceDto>(count);
            for (var i = 0; i < count; i++)
            {
                var values = SampleBytes.Values(packet.SampleColumns[i]);
                // Interval i is the delta scale of column i alone, and each dto holds one channel.
                result.Add(new SqlRaceSynchroDto(channelIds[i], timestamp, (byte)values.Length, packet.Intervals[i],
                    SampleBytes.ToBytes(values), dataSource, sessionKey));
            }

            return result;
        }
    }
}
