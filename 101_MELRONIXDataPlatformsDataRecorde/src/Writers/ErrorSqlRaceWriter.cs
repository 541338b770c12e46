using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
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

        public override bool TryWrite(ISqlRaceDto data)
        {
            if (data is not SqlRaceErrorDto dto)
            {
                return false;
            }

            try
            {
                ClientSessionWrapper.AddRowData(dto.Timestamp, new List<uint> { dto.ChannelId }, dto.Data);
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
