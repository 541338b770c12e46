/*
 * DTO with data type "Lap", carrying a lap name, a lap number, whether the lap counts for the
 * fastest lap and a trigger source byte. It overrides no disposal, so the base Disposing hook does
 * nothing for it.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using Abstractions.Dto;

internal class SqlRaceLapDto :
    BaseSqlDto, ISqlRaceLapDto
{
    public SqlRaceLapDto(
        string name,
        short lapNumber,
        long timestamp,
        bool countForFastestLap,
        byte triggerSource,
        string dataSource,
        string sessionKey)
        : base("Lap", timestamp, dataSource, sessionKey)
    {
        Name = name;
        LapNumber = lapNumber;
        CountForFastestLap = countForFastestLap;
        TriggerSource = triggerSource;
    }

    public string Name { get; }

    public short LapNumber { get; }

    public bool CountForFastestLap { get; }

    public byte TriggerSource { get; }
}
