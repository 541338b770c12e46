using System;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Responsible for communications between the "zoom logic", and the things affected by the zoom, most notably the Scatterplot draw code.
    /// </summary>
    public interface IZoomController
    {
        /// <summary>
        /// Raised when the zoom changed
        /// </summary>
        event EventHandler<EventArgs> ZoomChanged;

        /// <summary>
        /// Gets or sets the current zoom value
        /// </summary>
        IZoomItem CurrentZoom { get; set; }
    }
}
