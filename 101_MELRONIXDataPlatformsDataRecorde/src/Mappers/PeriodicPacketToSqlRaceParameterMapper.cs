using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// Column i of the packet holds the samples of parameter i, written to channel i from the
    /// packet's start time at its interval.
    /// </summary>
    internal class PeriodicPacketToSqlRaceParameterMapper : IPeriodicPacketToSqlRaceParameterMapper
    {
        private readonly ILogger logger;
        private readonly ITimestampMapper timestampMapper;

        public PeriodicPacketToSqlRaceParameterMapper(ILogger logger, ITimestampMapper timestampMapper)
        {
            this.logger = logger;
            this.timestampMapper = timestampMapper;
        }

        /// <summary>
        /// Returns one dto per matched column, each for a single channel; an empty packet or
        /// channel list gives an empty list.
        /// </summary>
        public IReadOnlyList<ISqlRaceDto> Map(string dataSource, string sessionKey, PeriodicData packet, IReadOnlyList<string> parameterList, IReadOnlyList<uint> channelIds)
        {
            // A mismatch is logged, not rejected: surplus columns or channel ids are dropped, e.g.
            // 5 columns for 3 channels write columns 0 to 2 only.
            if (packet.SampleColumns.Count != channelIds.Count)
            {
                logger.Warning($"Periodic packet has {packet.SampleColumns.Count} columns for {channelIds.Count} parameters; only the matching ones are written.");
            }

            // Every dto shares the packet's start time, so all columns begin at the same instant.
            var timestamp = timestampMapper.ToSqlRaceTime(packet.StartTime);
            var count = Math.Min(packet.SampleColumns.Count, channelIds.Count);
            var result = new List<ISqlRaceDto>(count);
            for (var i = 0; i < count; i++)
            {
                var values = SampleBytes.Values(packet.SampleColumns[i]);
                result.Add(new SqlRacePeriodicDto(new[] { channelIds[i] }, timestamp, SampleBytes.ToBytes(values),
                    packet.Interval, values.Length, dataSource, sessionKey));
            }

            return result;
        }
    }
}
