using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes the samples of one periodic channel.
    /// </summary>
    internal class PeriodicSqlRaceWriter : BaseSqlRaceWriter
    {
        public PeriodicSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger) : base(clientSessionWrapper, logger)
        {
        }

        public PeriodicSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger) : base(clientSessionWrapperProvider, logger)
        {
        }

        /// <summary>
        /// Reports true whenever the add returns. The cast from ISqlRaceDto to the typed dto is
        /// left to the base TryWrite&lt;T&gt;.
        /// </summary>
        public override bool TryWrite(ISqlRaceDto data)
        {
            return TryWrite<SqlRacePeriodicDto>(data, dto =>
            {
                // Only the first entry of Channels is written. Any further entries in the dto are
                // not used by this writer.
                ClientSessionWrapperFor(dto).AddPeriodicData(dto.Channels[0], dto.Timestamp, dto.Count, dto.Data);
                return true;
            });
        }
    }
}
