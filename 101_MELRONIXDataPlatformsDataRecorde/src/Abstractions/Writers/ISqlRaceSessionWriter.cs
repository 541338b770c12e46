namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers
{
    /// <summary>
    /// Writer that also reports the time range covered by a session.
    /// </summary>
    internal interface ISqlRaceSessionWriter : ISqlRaceWriter
    {
        long StartTimestamp { get; }
        long EndTimestamp { get; }
    }
}
