using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// Stream times are nanoseconds since the Unix epoch (UTC); race data sessions count
    /// nanoseconds from midnight of the session's local day, so the session's UTC offset is added
    /// and the time of day is kept.
    /// </summary>
    internal class TimestampMapper : ITimestampMapper
    {
        private const long NanosecondsPerDay = 86_400_000_000_000L;
        private const long NanosecondsPerTick = 100;
        private readonly long utcOffset;

        public TimestampMapper(TimeSpan utcOffset)
        {
            this.utcOffset = utcOffset.Ticks * NanosecondsPerTick;
        }

        public long ToSqlRaceTime(ulong unixTime)
        {
            var local = (long)unixTime + utcOffset;
            return ((local % NanosecondsPerDay) + NanosecondsPerDay) % NanosecondsPerDay;
        }
    }
}
