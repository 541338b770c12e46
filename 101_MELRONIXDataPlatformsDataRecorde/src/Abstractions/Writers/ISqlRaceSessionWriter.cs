using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers
{
    /// <summary>
    /// Writer that also reports the time range covered by a session.
    /// </summary>
    internal interface ISqlRaceSessionWriter : ISqlRaceWriter
    {
        /// <summary>
        /// Raised when a session's end has been written, after all that came before it.
        /// </summary>
        event EventHandler<SqlRaceSessionWritingCompleteEventArgs> SqlRaceSessionWritingComplete;

        long StartTimestamp { get; }
        long EndTimestamp { get; }
    }
}
