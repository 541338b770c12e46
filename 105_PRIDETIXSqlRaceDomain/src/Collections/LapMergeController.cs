namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Decides when a lap is too short to be a real lap: a lap shorter than MinBand is taken as a
    /// spurious trigger and merged into the lap that follows it. Times are in the session's time
    /// base (nanoseconds); laps start at or after the session start.
    /// </summary>
    internal sealed class LapMergeController
    {
        /// <summary>
        /// One second.
        /// </summary>
        private const long MinimumLapDuration = 1_000_000_000L;

        public LapMergeController(long sessionStartTime)
        {
            SessionStartTime = sessionStartTime;
        }

        public long SessionStartTime { get; }

        /// <summary>
        /// The shortest lap that is kept as a lap of its own.
        /// </summary>
        public long MinBand => MinimumLapDuration;
    }
}
