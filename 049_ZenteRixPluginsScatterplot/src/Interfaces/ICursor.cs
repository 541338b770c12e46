using System;

using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A generic interface for cursors
    /// </summary>
    public interface ICursor
    {
        /// <summary>
        /// Raised when our point changes
        /// </summary>
        event EventHandler<long> PointChanged;

        /// <summary>
        /// Called when the mouse is pressed
        /// </summary>
        /// <param name="point">The point</param>
        void OnMouseDown(PointF point);

        /// <summary>
        /// Called when the mouse is moving
        /// </summary>
        /// <param name="point">The point</param>
        /// <param name="mouseDown">True when the mouse is down</param>
        void OnMouseMove(PointF point, bool mouseDown);

        /// <summary>
        /// Called when the mouse is released
        /// </summary>
        /// <param name="point">The point</param>
        void OnMouseUp(PointF point);
    }
}
