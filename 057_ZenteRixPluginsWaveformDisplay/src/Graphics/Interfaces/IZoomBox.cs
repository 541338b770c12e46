/*
 * Graphics item for the mouse zoom box. Start and current points are set through separate calls,
 * the box can be reset, and its extents are read as a GraphicsRectangle.
 */
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IZoomBox : IGraphicsItem
    {
        // properties
        GraphicsRectangle ZoomExtents { get; }

        // methods
        void ResetZoomBox();
        void SetMouseZoomBoxCurrent(GraphicsPoint currentPoint);
        void SetMouseZoomBoxStart(GraphicsPoint startPoint);
    }
}
