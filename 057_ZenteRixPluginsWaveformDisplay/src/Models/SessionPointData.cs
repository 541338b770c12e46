/*
 * Mutable snapshot of the session cursor and related view state, such as cursor point, generic
 * x-axis value, day number, reference cursor start, and the live, panning and multi-day flags. The
 * properties have private setters and change only through Update, which sets all nine values
 * together, or Clone, which copies all nine from another instance.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    /// <summary>
    /// Holds information about the current session point, coupled with other derived information.
    /// </summary>
    internal sealed class SessionPointData
    {
        public long CursorPoint { get; private set; }
        public double GenericXAxisValue {get; private set;}
        public int PointDayNumber { get; private set; }
        public long ReferenceCursorStartPoint { get; private set; }
        public bool SessionIsLive { get; private set; }
        public bool SessionSpansMultipleDays { get; private set; }
        public double TimebaseCursorPercent { get; private set; }
        public bool TimebaseIsAutoPanning { get; private set; }
        public bool TimebaseIsPanning { get; private set; }

        /// <summary>
        /// Copies into this instance rather than returning a new one. A null argument throws a
        /// NullReferenceException before anything is copied.
        /// </summary>
        public void Clone(SessionPointData dataToClone)
        {
            this.CursorPoint = dataToClone.CursorPoint;
            this.SessionIsLive = dataToClone.SessionIsLive;
            this.PointDayNumber = dataToClone.PointDayNumber;
            this.GenericXAxisValue = dataToClone.GenericXAxisValue;
            this.TimebaseIsPanning = dataToClone.TimebaseIsPanning;
            this.TimebaseIsAutoPanning = dataToClone.TimebaseIsAutoPanning;
            this.TimebaseCursorPercent = dataToClone.TimebaseCursorPercent;
            this.ReferenceCursorStartPoint = dataToClone.ReferenceCursorStartPoint;
            this.SessionSpansMultipleDays = dataToClone.SessionSpansMultipleDays;
        }

        /// <summary>
        /// The parameter order differs from the property order; for example, pointDayNumber comes
        /// last. Positional callers must therefore follow this signature exactly.
        /// </summary>
        public void Update(long cursorPoint, bool sessionIsLive, bool timebaseIsPanning, bool timebaseIsAutoPanning, double timebaseCursorPercent, double genericXAxisValue, long referenceCursorStartPoint, bool sessionSpansMultipleDays, int pointDayNumber)
        {
            this.CursorPoint = cursorPoint;
            this.SessionIsLive = sessionIsLive;
            this.PointDayNumber = pointDayNumber;
            this.GenericXAxisValue = genericXAxisValue;
            this.TimebaseIsPanning = timebaseIsPanning;
            this.TimebaseIsAutoPanning = timebaseIsAutoPanning;
            this.TimebaseCursorPercent = timebaseCursorPercent;
            this.ReferenceCursorStartPoint = referenceCursorStartPoint;
            this.SessionSpansMultipleDays = sessionSpansMultipleDays;
        }
    }
}
