/*
 * Draws grid lines in a given colour. The two grid methods take trace area edges and a size rather
 * than locations. DrawHorizontalLines and DrawVerticalLines draw one line at each supplied
 * coordinate between the given edges.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IGridDrawingHelper
    {
        void DrawGridHorizontalLines(IGraphics graphics, int traceAreaLeft, int traceAreaRight, int traceAreaTop, int traceAreaBottom, int traceAreaHeight, AtlasColor color);

        void DrawGridVerticalLines(IGraphics graphics, int traceAreaLeft, int traceAreaTop, int traceAreaBottom, int traceAreaWidth, AtlasColor color);
        
        void DrawHorizontalLines(IGraphics graphics, int traceAreaLeft, int traceAreaRight, System.Collections.Generic.IEnumerable<int> locations, AtlasColor color);
        
        void DrawVerticalLines(IGraphics graphics, int traceAreaTop, int traceAreaBottom, System.Collections.Generic.IEnumerable<int> locations, AtlasColor color);
    }
}
