namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    /// <summary>
    /// A channel for performance information.
    /// </summary>
    internal interface ISqlRaceStopwatch
    {
        /// <summary>
        /// Starts timing until the result is disposed.
        /// </summary>
        ITimingResult Time();
    }
}
