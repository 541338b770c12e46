using System;
using ZenteRix.Plugins.Scatterplot.Timeline;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Provides the current session timeline view.
    /// </summary>
    public interface ISessionTimelineViewProvider
    {
        /// <summary>
        /// Raised when the point changes.
        /// </summary>
        /// <remarks>This event fires before the RangeChanged event, if both.</remarks>
        event EventHandler<PointChangedEventArgs> PointChanged;

        /// <summary>
        /// Raised when the range is changed.
        /// </summary>
        /// <remarks>This event fires after the PointChanged event, if both.</remarks>
        event EventHandler<RangeChangedEventArgs> RangeChanged;

        /// <summary>
        /// Gets the current timeline view.
        /// </summary>
        ITimelineView CurrentTimelineView { get; }
    }
}
