/*
 * Optional polyline drawing: without it, the polyline Draw extension draws each segment of
 * polyline.Lines() separately.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Graphics.Api.Interfaces
{
    public interface IDrawPolylines
    {
        void DrawPolyline(IGraphicsPolyline polyline, LineStyle lineStyle, int lineWidth, AtlasColor color);
    }
}
