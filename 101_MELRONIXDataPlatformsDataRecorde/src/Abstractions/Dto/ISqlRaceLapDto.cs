/*
 * A lap record with name, number, timestamp, fastest-lap flag and a trigger source byte.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    internal interface ISqlRaceLapDto
    {
        string Name { get; }
        short LapNumber { get; }
        long Timestamp { get; }
        bool CountForFastestLap { get; }
        byte TriggerSource { get; }
    }
}
