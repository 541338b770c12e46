using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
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

        public MarkerSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger) : base(clientSessionWrapperProvider, logger)
        {
        }

        public override bool TryWrite(ISqlRaceDto data)
        {
            return TryWrite<SqlRaceMarkerDto>(data, dto =>
            {
                var marker = new Marker(dto.Timestamp, dto.Name);
                // The existence check and the add use the same marker, built from the timestamp
                // and label. A duplicate adds nothing and reports false to the caller, so it does
                // not count as written.
                if (ClientSessionWrapperFor(dto).CheckIfMarkerExists(marker))
                {
                    return false;
                }

                ClientSessionWrapperFor(dto).AddMarkerData(marker);
                return true;
            });
        }
    }
}
