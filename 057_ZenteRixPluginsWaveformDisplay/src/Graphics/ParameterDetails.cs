using System;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    /// Maps one parameter's values to pixel rows and columns for a trace; Init must run before
    /// SetBorderExtents, which must run before the pixel index is asked for.
    /// </summary>
    internal sealed class ParameterDetails : IParameterDetails
    {
        public AtlasColor Colour { get; private set; }
        public IParameterBoxedDataForDisplay Parameter { get; private set; }
        public double ScaleFactor { get; private set; }
        public IDisplayedAxisAndParameterData TimebaseData { get; private set; }
        public AtlasColor TraceColour { get; private set; }

        private double displayMin;
        private double displayRange;
        private int pixelMin;
        private double pixelRange;

        private double zoomOffset;
        private double zoomSize;

        public int CalculateDisplayVerticalPixelIndex(double value)
        {
            // Pixel rows grow downwards, so the offset from displayMin is subtracted from
            // pixelMin. Example: displayMin 0, displayRange 10, pixelRange 200, pixelMin 300 and
            // value 5 give 300 - 100 = 200.
            if ( displayRange.IsNot( 0 ) )
            {
                // If the display range is not zero, calculate the position based on the pixel distance.
                // We need to round down here so we don't draw beyond the extents of the graph.
                int y = (int)( ( value - displayMin ) / displayRange * pixelRange );
                return pixelMin - y;
            }

            // If the trace is a straight line through the middle of the graph, return the middle.
            if ( value.Is( displayMin ) )
            {
                // We need to round the result here as any other value will be a floating point
                // percentage otherwise, we want the value of the parameter trace to be such
                // that we are accurate with the extents of the distribution.
                // Consider:
                //  - Y = 300
                //  - Ht = 99
                //  - Yt = Y - (Ht / 2)
                // Without rounding, Yt = 299.5, we don't want that. We either want 300 if this were rounded upwards.
                // Or the value we receive, otherwise.
                var pixelMid = (int)( pixelRange / 2.0 );
                return pixelMin - pixelMid;
            }

            // A zero display range with a value other than displayMin has no mapping, so row 0 is
            // returned.
            return 0;
        }

        /// <summary>
        /// The start is never negative, and the end is capped at the trace area width before the
        /// trace area's left edge is added.
        /// </summary>
        public GraphicsInterval CalculateParameterXExtents(IBorderExtents border)
        {
            int drawOffset = border.TraceArea.Left;
            int traceAreaWidth = border.TraceArea.Width;
            // A zero or negative draw offset is treated as no offset.
            int start = Parameter.SamplesToOffsetWhenDrawing > 0 ? Parameter.SamplesToOffsetWhenDrawing : 0;
            int end = start + Parameter.SampleCount;
            end = Math.Min(end, traceAreaWidth);
            return GraphicsInterval.Offset(new GraphicsInterval(start, end), drawOffset);
        }

        public int CalculateTraceLineStyleOffset(int lineStyleWidth, int startX)
        {
            // A zero interval would divide by zero below, so the pattern starts unshifted.
            if (TimebaseData.XAxisNanoInterval == 0)
            {
                return 0;
            }

            // Keeps a dashed line style in phase with absolute time as the axis scrolls. Example:
            // interval 10 ns, width 4 and start 130 ns give 130 % 40 = 10, then 10 / 10 = 1, then
            // (1 + startX) % 4.
            long numberOfNanosBetweenPixels = TimebaseData.XAxisNanoInterval * lineStyleWidth;
            return ((int)((TimebaseData.XAxisStartNanoValue % numberOfNanosBetweenPixels) / TimebaseData.XAxisNanoInterval) + startX) % lineStyleWidth;
        }

        public void Init(IParameterBoxedDataForDisplay parameter, IDisplayedAxisAndParameterData timebaseData, double zoomOffset, double zoomSize, byte traceAlpha, double scaleFactor, bool isPrinting)
        {
            Parameter = parameter;
            TimebaseData = timebaseData;
            this.zoomOffset = zoomOffset;
            this.zoomSize = zoomSize;
            ScaleFactor = scaleFactor;

            // Printing uses the print colour for both colours at full strength, so traceAlpha only
            // affects screen drawing.
            if (isPrinting)
            {
                TraceColour = Colour = AtlasColors.GetPrintColour(Parameter.ParameterProperties.DisplayColour);
            }
            else
            {
                Colour = Parameter.ParameterProperties.DisplayColour;
                TraceColour = new AtlasColor(traceAlpha, Colour.R, Colour.G, Colour.B);
            }

            // Clears the pixel mapping so no mapping from an earlier border is used before
            // SetBorderExtents runs again.
            displayMin = 0;
            displayRange = 0;
            pixelMin = 0;
            pixelRange = 0;
        }

        public bool IsYValueWithinTraceArea(IBorderExtents border, int value)
        {
            return border.TraceArea.VerticalSide.Contains(value);
        }

        public void SetBorderExtents(IBorderExtents border)
        {
            // Difference in visible pixel normalizations.
            int height = border.TraceArea.Height;

            // Determine the basic mapping of displayed values to their pixel counterparts.
            var range = new GraphicsDoubleInterval(Parameter.ParameterProperties.DisplayMinimum, Parameter.ParameterProperties.DisplayMaximum);
            displayMin = range.Start;
            displayRange = range.Size;

            // The distribution values are percentages of the zoomed height, and the minimum sets
            // the trace's lower offset.
            double distributionMid = Parameter.ParameterProperties.DistributionMinimum;
            double distributionRange = Parameter.ParameterProperties.DistributionMaximum - distributionMid;

            // Take the zoom size in to account, this relationship is inverse so the smaller the zoom size, the more we have to scale
            // up the pixel range otherwise the graph will be shrunk into the middle looking more like a streak then a chart.
            double zoomedHeight = height / zoomSize;
            pixelRange = (distributionRange / 100.0) * zoomedHeight;
            double distributionOffset = (distributionMid / 100.0) * zoomedHeight;

            // zoomOffset and zoomSize are fractions of the full height. Example: height 100,
            // zoomSize 0.5, zoomOffset 0.25 give a zoomed height of 200 and a lower offset of 0.25
            // * 200 = 50.
            double zoomedLower = ( 1.0 - zoomOffset - zoomSize ) * (double) zoomedHeight;
            pixelMin = border.TraceArea.Bottom + (int)( zoomedLower - distributionOffset );
        }
    }
}
