/*
 * DTO with data type "Event", carrying an event id, a group name and a double array of data at a
 * timestamp.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using System;
using Abstractions.Dto;

internal class SqlRaceEventDto : BaseSqlDto, ISqlRaceEventDto
{
    public SqlRaceEventDto(
        int eventId,
        string groupName,
        long timestamp,
        double[] data,
        string dataSource,
        string sessionKey) :
        base("Event", timestamp, dataSource, sessionKey)
    {
        EventId = eventId;
        GroupName = groupName;
        Data = data;
    }

    public int EventId { get; }

    public string GroupName { get; }

    public double[] Data { get; private set; }

    /// <summary>
    /// Data becomes an empty array, not null, so code reading it after dispose sees zero values.
    /// </summary>
    protected override void Disposing()
    {
        Data = Array.Empty<double>();
    }
}
