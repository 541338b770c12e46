using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes one row of samples, one per channel, at one timestamp.
    /// </summary>
    internal class RowSqlRaceWriter : BaseSqlRaceWriter
    {
        public RowSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger) : base(clientSessionWrapper, logger)
        {
        }

        public RowSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger) : base(clientSessionWrapperProvider, logger)
        {
        }

        /// <summary>
        /// Reports true whenever the add returns. The cast from ISqlRaceDto to the typed dto is
        /// left to the base TryWrite&lt;T&gt;.
        /// </summary>
        public override bool TryWrite(ISqlRaceDto data)
        {
            return TryWrite<SqlRaceRowDto>(data, dto =>
            {
                // Channels is copied into a new list for the call. Data is passed as given, in the
                // same channel order.
                ClientSessionWrapperFor(dto).AddRowData(dto.Timestamp, dto.Channels.ToList(), dto.Data);
                return true;
            });
        }
    }
}
