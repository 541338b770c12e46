namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// The currently selected range and point within an instance of <c>ISessionTimelineViewProvider</c>.
    /// </summary>
    /// <remarks>This is a snapshot of the current state of the screen, and therefore should not change.
    /// If these properties change, the <c>ISessionTimelineViewProvider</c> raises its PointChanged or RangeChanged events, resulting
    /// in a new <c>ITimelineView</c> being available from <c>ISessionTimelineViewProvider.CurrentTimelineView</c>.</remarks>
    public interface ITimelineView
    {
        /// <summary>
        /// Get the current point.
        /// </summary>
        long Point { get; }

        /// <summary>
        /// Get the right extremity
        /// </summary>
        long RangeEnd { get; }

        /// <summary>
        /// Get the time value of the right extremity minus the time value of the left extremity of the range.
        /// </summary>
        long RangeLength { get; }

        /// <summary>
        /// Returns true if RangeLength has changed since the previous call to any client of this instance of <c>ITimelineView</c>
        /// </summary>
        bool RangeLengthChanged { get; }

        /// <summary>
        /// Get the left extremity.
        /// </summary>
        long RangeStart { get; }
    }
}
