/*
 * A named marker placed at a single timestamp.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    internal interface ISqlRaceMarkerDto
    {
        string Name { get; }
        long Timestamp { get; }
    }
}
