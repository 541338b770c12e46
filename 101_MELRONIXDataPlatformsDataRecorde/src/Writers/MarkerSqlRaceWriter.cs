using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes a marker once: a marker already in the session at the same time with the same label is not added again.
    /// </summary>
    internal class MarkerSqlRaceWriter : BaseSqlRaceWriter
    {
        public MarkerSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger) : base(clientSessionWrapper, logger)
        {
        }

        public override bool TryWrite(ISqlRaceDto data)
        {
            if (data is not SqlRaceMarkerDto dto)
            {
                return false;
            }

            try
            {
                var marker = new Marker(dto.Timestamp, dto.Name);
                if (ClientSessionWrapper.CheckIfMarkerExists(marker))
                {
                    return false;
                }

                ClientSessionWrapper.AddMarkerData(marker);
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
