using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// An interface for the zoom box, which is a graphics item which lets the user zoom using a rectangle across
    /// the scatterplot.
    /// </summary>
    public interface IZoomBox : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// The end point of the zoom box
        /// </summary>
        PointF End { get; }

        /// <summary>
        /// The start point of the zoom box
        /// </summary>
        PointF Start { get; }

        /// <summary>
        /// End the zoom box interaction on the scatterplot
        /// </summary>
        void EndZoomBox();

        /// <summary>
        /// Begin the zoom box interaction on the scatterplot
        /// </summary>
        /// <param name="position">The mouse position</param>
        void StartZoomBox(PointF position);

        /// <summary>
        /// Update the zoom box interaction on the scatterplot
        /// </summary>
        /// <param name="position">The mouse position</param>
        void UpdateZoomBoxPosition(PointF position);
    }
}
