using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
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

        public override bool TryWrite(ISqlRaceDto data)
        {
            if (data is not SqlRacePeriodicDto dto)
            {
                return false;
            }

            try
            {
                ClientSessionWrapper.AddPeriodicData(dto.Channels[0], dto.Timestamp, dto.Count, dto.Data);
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
