/*
 * Exposes the rectangle that a single border cell occupies.
 */
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IBorderCell
    {
        GraphicsRectangle Extents { get; }
    }
}
