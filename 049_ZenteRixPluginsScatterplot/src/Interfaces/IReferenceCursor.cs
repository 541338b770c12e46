using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// An interface for the special reference cursor row indicator
    /// </summary>
    public interface IReferenceCursor : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Raised when the reference cursor values changed
        /// </summary>
        event EventHandler<long> ReferenceCursorChanged;

        /// <summary>
        /// True if the reference cursor is active
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// The index of the reference cursor from the data points
        /// </summary>
        long ReferenceDataPoint { get; set; }

        /// <summary>
        /// Verifies if the mouse position is over the reference cursor
        /// </summary>
        bool CheckMouseOver(PointF mousePosition);

        /// <summary>
        /// Sets the position of the reference cursor to a provided mouse position
        /// </summary>
        void MoveReferencePoint(PointF mousePosition);

        /// <summary>
        /// Turns the reference cursor on or off
        /// </summary>
        void SetState(bool enabled);
    }
}
