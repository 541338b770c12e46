using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// The axes.
    /// </summary>
    public interface IScatterplotAxisRenderer : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Signals that the axes changed in some way, and should be redisplayed.
        /// </summary>
        event EventHandler AxesRebuilt;

        /// <summary>
        /// Add a display set to the axis renderer, and to the proper axis' collection.
        /// </summary>
        /// <param name="instanceIdentifier">The instance identifier</param>
        void AddDisplaySet(Guid instanceIdentifier);

        /// <summary>
        /// Checks for whether an axis was clicked. Helps support cursor rendering on over parameters.
        /// </summary>
        /// <param name="point">The screen location to check.</param>
        /// <param name="scatterplotAxis">The scatterplot axis item.</param>
        /// <returns>A boolean. True if an axis was clicked on.</returns>
        bool CheckAxisClicked(PointF point, out IScatterplotAxis scatterplotAxis);

        /// <summary>
        ///     Gets the item at the given position. May return null.
        /// </summary>
        IScatterplotAxis GetAxisItemAtPositionOrDefault(PointF point);

        /// <summary>
        /// Gets the label display set identifier at position.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>Guid.</returns>
        Guid GetAxisLabelDisplaySetIdentifierAtPositionOrDefault(PointF point);

        /// <summary>
        /// Get the selected axis, or null.
        /// </summary>
        IScatterplotAxis GetSelectedAxis(AxisLocation axisLocation);

        /// <summary>
        /// Change or select axis
        /// </summary>
        /// <param name="point">The mouse position</param>
        void OnLeftMouseUp(PointF point);

        /// <summary>
        /// Gets the data point in the given position of the scatterplot based on the axis label.
        /// </summary>
        ScatterplotDataPointValue PointToScatterplotDataPointValue(PointF position);

        /// <summary>
        /// Rebuild the axis limits for a display set
        /// </summary>
        /// <param name="instanceIdentifier">The instance identifier of the display set</param>
        void RebuildDisplaySetAxisLimits(Guid instanceIdentifier);

        /// <summary>
        /// Remove a display set from the axis renderer
        /// </summary>
        /// <param name="instanceIdentifier">The instance identifier of the item to remove</param>
        void RemoveDisplaySet(Guid instanceIdentifier);
    }
}
