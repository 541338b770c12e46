/*
 * Holds a border cell's fixed size and the rectangle that BorderExtents later assigns to it from
 * the trace area.
 */
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class BorderCell : IBorderCell
    {
        public BorderCell(int size)
        {
            Size = size;
        }

        public GraphicsRectangle Extents { get; set; }
        public int Size { get; }
    }
}
