/*
 * Declares the per-parameter drawing context a trace reads: its colours, scale factor, timebase
 * data and the mapping of values to pixel rows. Init supplies the parameter, timebase data, zoom
 * window, alpha, scale and print flag, and SetBorderExtents takes a border.
 */
using System.Drawing.Drawing2D;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IParameterDetails
    {
        AtlasColor Colour { get; }
        IParameterBoxedDataForDisplay Parameter { get; }
        double ScaleFactor { get; }
        IDisplayedAxisAndParameterData TimebaseData { get; }
        AtlasColor TraceColour { get; }

        int CalculateDisplayVerticalPixelIndex(double value);
        GraphicsInterval CalculateParameterXExtents(IBorderExtents border);
        int CalculateTraceLineStyleOffset(int lineStyleWidth, int startX);
        /// <summary>
        /// traceAlpha is a byte, so it ranges from 0 to 255.
        /// </summary>
        void Init(IParameterBoxedDataForDisplay parameter, IDisplayedAxisAndParameterData timebaseData, double zoomOffset, double zoomSize, byte traceAlpha, double scaleFactor, bool isPrinting);
        bool IsYValueWithinTraceArea(IBorderExtents border, int value);
        void SetBorderExtents(IBorderExtents border);
    }
}
