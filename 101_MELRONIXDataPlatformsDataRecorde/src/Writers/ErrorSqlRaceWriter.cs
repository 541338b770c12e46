using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes an error state change as row data of its error channel.
    /// </summary>
    internal class ErrorSqlRaceWriter : BaseSqlRaceWriter
    {
        public ErrorSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger) : base(clientSessionWrapper, logger)
        {
        }

        public ErrorSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger) : base(clientSessionWrapperProvider, logger)
        {
        }

        /// <summary>
        /// The error state is written as one row of a single channel at the dto's timestamp; true
        /// is returned once AddRowData returns.
        /// </summary>
        public override bool TryWrite(ISqlRaceDto data)
        {
            return TryWrite<SqlRaceErrorDto>(data, dto =>
            {
                ClientSessionWrapperFor(dto).AddRowData(dto.Timestamp, new List<uint> { dto.ChannelId }, dto.Data);
                return true;
            });
        }
    }
}
