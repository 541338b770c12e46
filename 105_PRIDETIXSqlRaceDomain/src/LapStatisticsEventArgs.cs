namespace PRIDETIX.SqlRace.Domain
{
    using System;

    using SELNEVO.Core;

    /// <summary>
    ///     An event arguments for lap statistics event.
    /// </summary>
    public class LapStatisticsEventArgs : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LapStatisticsEventArgs" /> class.
        /// </summary>
        /// <param name="sessionKey">Session identifier.</param>
        /// <param name="previousCursorPosition">Cursor position on the time line at the time of lap creation.</param>
        /// <param name="currentCursorPosition">Cursor position on the time line at the time lap info was queued for db write.</param>
        /// <param name="lapTimeRange">Time range of the lap internally.</param>
        /// <param name="lapNumber">Lap number.</param>
        /// <param name="statisticsTaskDuration">The statistics task duration.</param>
        internal LapStatisticsEventArgs(SessionKey sessionKey, long previousCursorPosition, long currentCursorPosition, TimeRange lapTimeRange, short lapNumber, long statisticsTaskDuration)
        {
            SessionKey = sessionKey;
            PreviousCursorPosition = previousCursorPosition;
            // Already in milliseconds; passed through without conversion.
            StatisticsTaskDuration = statisticsTaskDuration;
            CurrentCursorPosition = currentCursorPosition;
            LapTimeRange = lapTimeRange;
            LapNumber = lapNumber;
        }

        /// <summary>
        /// Gets session identifier.
        /// </summary>
        public SessionKey SessionKey { get; private set; }

        /// <summary>
        /// Gets cursor position on the time line at the time of lap creation.
        /// </summary>
        public long PreviousCursorPosition { get; private set; }

        /// <summary>
        /// Gets statistics task duration in milliseconds.
        /// </summary>
        public long StatisticsTaskDuration { get; private set; }

        /// <summary>
        /// Gets cursor position on the time line at the time lap info was queued for db write.
        /// </summary>
        public long CurrentCursorPosition { get; private set; }

        /// <summary>
        ///     Gets range of the lap internally.
        /// </summary>
        public TimeRange LapTimeRange { get; private set; }

        /// <summary>
        ///     Gets number of the lap.
        /// </summary>
        public short LapNumber { get; private set;}

        /// <summary>
        ///     Gets time from cursor position at the time of lap creation (in persistence thread) to lap marker in milliseconds.
        /// </summary>
        public long TimeFromPreviousCursorToLapMarker
        {
            // Converts a nanosecond difference to milliseconds with integer division, which
            // truncates toward zero. For example, end 5,000,000,000 and cursor 4,997,500,000 give
            // 2,500,000 ns, which is 2 ms.
            get { return (LapTimeRange.EndTime - PreviousCursorPosition) / 1000000L; }
        }

        /// <summary>
        ///     Gets time from lap marker to cursor position at the time lap info was queued for db write in milliseconds.
        /// </summary>
        public long TimeFromLapMarkerToCurrentCursor
        {
            // Negative when the current cursor is still before the lap end.
            get { return (CurrentCursorPosition - LapTimeRange.EndTime) / 1000000L; }
        }

        /// <summary>
        ///     Gets lap duration in milliseconds.
        /// </summary>
        public long LapDuration
        {
            // For example, a 90,000,000,000 ns lap gives 90,000 ms.
            get { return (LapTimeRange.EndTime - LapTimeRange.StartTime) / 1000000L; }
        }

        /// <summary>
        /// String converter
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Lap number {0}, Lap duration {1}, TimeFromPreviousCursorToLapMarker {2}, TimeFromLapMarkerToCurrentCursor {3}, StatisticsTaskDuration {4}",
                LapNumber, LapDuration, TimeFromPreviousCursorToLapMarker, TimeFromLapMarkerToCurrentCursor, StatisticsTaskDuration);
        }
    }
}
