/*
 * DTO with data type "Marker" that adds only a name to the base timestamp, data source and session
 * key.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using Abstractions.Dto;

internal class SqlRaceMarkerDto : BaseSqlDto, ISqlRaceMarkerDto
{
    public SqlRaceMarkerDto(
        string name,
        long timestamp,
        string dataSource,
        string sessionKey)
        : base("Marker", timestamp, dataSource, sessionKey)
    {
        Name = name;
    }

    public string Name { get;}
}
