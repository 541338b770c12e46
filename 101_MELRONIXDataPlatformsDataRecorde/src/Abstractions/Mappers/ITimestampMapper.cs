/*
 * Converts an unsigned Unix time into the signed SQL Race time value.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers
{
    internal interface ITimestampMapper
    {
        long ToSqlRaceTime(ulong unixTime);
    }
}
