using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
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

        public override bool TryWrite(ISqlRaceDto data)
        {
            if (data is not SqlRaceSynchroDto dto)
            {
                return false;
            }

            try
            {
                ClientSessionWrapper.AddSynchroData(dto.Timestamp, dto.ChannelId, dto.NumberOfSamples, dto.DeltaScale, dto.Data);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to write {data.DataType} data at {data.Timestamp}: {e.Message}");
                return false;
            }
        }
    }
}
