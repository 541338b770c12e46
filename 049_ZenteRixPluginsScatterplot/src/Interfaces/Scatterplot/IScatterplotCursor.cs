using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A scatterplot cursor.
    /// </summary>
    public interface IScatterplotCursor : ICursor, IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Notify when the hover data point changes
        /// </summary>
        event EventHandler<ScatterplotDataPoint> HoverDataPointChanged;

        /// <summary>
        /// Get the cursor's current datapoint.
        /// </summary>
        ScatterplotDataPoint CrosshairDataPoint { get; }

        /// <summary>
        /// Get the hovered on datapoint
        /// </summary>
        ScatterplotDataPoint HoverDataPoint { get; }

        /// <summary>
        /// Get whether the cursor is visible. Can be set if it needs to be disabled until someone moves the mouse over it.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Called when the mouse leaves
        /// </summary>
        void OnMouseLeave(IGraphicsMouseEventState e);
    }
}
