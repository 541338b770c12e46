/*
 * Parameter samples: a timestamp, the channel ids they cover, raw bytes and a sampling interval.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    internal interface ISqlRaceParameterDto
    {
        long Timestamp { get; }
        IReadOnlyList<uint> Channels { get; }
        byte[] Data { get; }
        uint Interval { get; }
    }
}
