/*
 * Exposes the laid-out border: an interval per side, the display and trace rectangles, and lookup
 * of a cell by side and position.
 */
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IBorderExtents
    {
        GraphicsInterval Bottom { get; }
        GraphicsRectangle DisplayArea { get; }
        GraphicsInterval Left { get; }
        GraphicsInterval Right { get; }
        GraphicsInterval Top { get; }
        GraphicsRectangle TraceArea { get; }

        IBorderCell GetCell(BorderSide side, int position);
    }
}
