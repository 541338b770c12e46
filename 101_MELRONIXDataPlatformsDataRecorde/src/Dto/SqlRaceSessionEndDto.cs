/*
 * Marker DTO for the end of a session. It is built from only the data source and session key, with
 * a fixed type name passed to the base.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto
{
    internal class SqlRaceSessionEndDto : BaseSqlDto
    {
        public SqlRaceSessionEndDto(string dataSource, string sessionKey)
            : base("SqlRaceSessionEnd", 0, dataSource, sessionKey)
        {
        }
    }
}
