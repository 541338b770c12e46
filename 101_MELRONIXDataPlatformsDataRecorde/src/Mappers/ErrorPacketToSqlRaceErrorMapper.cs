using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// An error packet sets or clears its error: a logged error goes to the definition's logged
    /// channel, any other to its current channel, as the 16-bit value 1 (set, active) or 0
    /// (cleared, reset).
    /// </summary>
    internal class ErrorPacketToSqlRaceErrorMapper : IErrorPacketToSqlRaceErrorMapper
    {
        private readonly ILogger logger;
        private readonly ITimestampMapper timestampMapper;

        public ErrorPacketToSqlRaceErrorMapper(ILogger logger, ITimestampMapper timestampMapper)
        {
            this.logger = logger;
            this.timestampMapper = timestampMapper;
        }

        public ISqlRaceDto Map(string dataSource, string sessionKey, ErrorData packet, ErrorDefinitionDto errorDefinition)
        {
            var channel = packet.ErrorType == ErrorType.Logged ? errorDefinition.LoggedChannel : errorDefinition.CurrentChannel;
            var value = packet.ErrorStatus is ErrorStatus.Set or ErrorStatus.Active ? (short)1 : (short)0;
            logger.Debug($"Error {packet.Name} {packet.ErrorStatus} on channel {channel.Id}.");
            return new SqlRaceErrorDto(channel.Id, timestampMapper.ToSqlRaceTime(packet.Timestamp), BitConverter.GetBytes(value),
                dataSource, sessionKey);
        }
    }
}
