using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A graphics item for the display of the scatterplot cursor values.
    /// </summary>
    public interface IScatterplotCursorValue : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Performs the required logic when the mouse enters the region.
        /// </summary>
        void OnMouseEnter();

        /// <summary>
        /// Performs the required logic when the mouse leaves the region.
        /// </summary>
        void OnMouseLeave();

        /// <summary>
        /// Performs the required logic when the mouse moves.
        /// </summary>
        void OnMouseMove(PointF position);
    }
}
