using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes the samples of one synchro channel; the sample count goes as the sequence number.
    /// </summary>
    internal class SynchroSqlRaceWriter : BaseSqlRaceWriter
    {
        public SynchroSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger) : base(clientSessionWrapper, logger)
        {
        }

        public SynchroSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger) : base(clientSessionWrapperProvider, logger)
        {
        }

        /// <summary>
        /// Reports true whenever the add returns. The sample count, delta scale and data go through
        /// unchanged, with no check here.
        /// </summary>
        public override bool TryWrite(ISqlRaceDto data)
        {
            return TryWrite<SqlRaceSynchroDto>(data, dto =>
            {
                ClientSessionWrapperFor(dto).AddSynchroData(dto.Timestamp, dto.ChannelId, dto.NumberOfSamples, dto.DeltaScale, dto.Data);
                return true;
            });
        }
    }
}
