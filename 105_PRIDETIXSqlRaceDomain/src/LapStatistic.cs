namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///     The lap statistic.
    /// </summary>
    internal class LapStatistic
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LapStatistic" /> class.
        /// </summary>
        /// <param name="lapTimeRange">Lap time range.</param>
        /// <param name="previousCursorPosition">Cursor position on the time line at the time of lap creation.</param>
        /// <param name="currentCursorPosition">Cursor position on the time line at the time lap info was queued for db write.</param>
        /// <param name="timePersistenceStarted">The time persistence started.</param>
        internal LapStatistic(TimeRange lapTimeRange, long previousCursorPosition, long currentCursorPosition, long timePersistenceStarted)
        {
            // A plain holder of values. All setters are private, so the values are fixed after
            // construction.
            LapTimeRange = lapTimeRange;
            PreviousCursorPosition = previousCursorPosition;
            CurrentCursorPosition = currentCursorPosition;
            TimePersistenceStarted = timePersistenceStarted;
        }

        /// <summary>
        /// The range of the lap these figures describe.
        /// </summary>
        internal TimeRange LapTimeRange {get; private set;}

        /// <summary>
        ///     Last saved cursor position on the time.
        /// </summary>
        internal long PreviousCursorPosition {get; private set;}

        /// <summary>
        /// Cursor position when the lap info was queued for writing to the database.
        /// </summary>
        internal long CurrentCursorPosition {get; private set;}

        /// <summary>
        /// Passed in by the caller and stored as given.
        /// </summary>
        internal long TimePersistenceStarted {get; private set;}

    }
}
