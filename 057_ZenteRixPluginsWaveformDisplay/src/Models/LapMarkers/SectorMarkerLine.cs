/*
 * Pairs a line to draw with its colour. Both are set once in the constructor and cannot change
 * afterwards.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers
{
    internal sealed class SectorMarkerLine
    {
        public SectorMarkerLine(GraphicsLine line, AtlasColor color)
        {
            Color = color;
            Line = line;
        }

        public AtlasColor Color { get; }
        public GraphicsLine Line { get; }
    }
}
