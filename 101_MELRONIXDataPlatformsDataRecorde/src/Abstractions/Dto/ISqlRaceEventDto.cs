/*
 * An event sample with a numeric id, a group name, a timestamp and its double values.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    internal interface ISqlRaceEventDto
    {
        int EventId { get; }
        string GroupName { get; }
        long Timestamp { get; }
        double[] Data { get; }
    }
}
