/*
 * Event data holding the zoom item that became current, stored as the reference passed in.
 */
using ZenteRix.Plugins.Scatterplot.Interfaces;
using System;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public sealed class ZoomLevelChangedEventArgs : EventArgs
    {
        public ZoomLevelChangedEventArgs(IZoomItem zoomItem)
        {
            NewZoomItem = zoomItem;
        }

        public IZoomItem NewZoomItem { get; private set; }
    }
}
