/*
 * Builds and draws a parameter's horizontal limit lines: critical maximum and minimum, warning
 * maximum and minimum, and any extra marker values. Update rebuilds the line list from the
 * parameter details and border, and Draw replays that list, so Update must run first and Draw
 * shows only what the last Update kept. LimitsOffsets holds the dash start offsets that Update
 * reads for the critical and warning styles. These offsets advance as the timebase moves, so the
 * dash patterns shift with the traces.
 */
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Extensions;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Limits : ILimits
    {
        /// <summary>
        /// The offsets object is read on every Update, so a change to it appears at the next
        /// rebuild.
        /// </summary>
        public Limits(ILimitsOffsets limitsOffsets)
        {
            this.limitsOffsets = limitsOffsets;
        }

        public void Draw(IGraphics graphics)
        {
            foreach (var limit in this.limits)
            {
                graphics.Draw(limit.Line, limit.Style, 1, this.traceColour);
            }
        }

        public void Update(IGraphicsMeasurement measurement, IBorderExtents border, IParameterDetails details)
        {
            // Clearing first means lines from an earlier call never survive, so a limit that
            // leaves the trace area simply disappears.
            limits.Clear();
            traceColour = details.TraceColour;

            int yCritMax = 0;
            int yCritMin = 0;

            var drawCrit1 = details.Parameter.ParameterProperties.ShowCriticalLimits;
            var drawCrit2 = details.Parameter.ParameterProperties.ShowCriticalLimits;
            // Both critical rows are computed only when critical limits are shown. Each row is
            // then kept only if it lies inside the trace area, so one bound can show while the
            // other is off-screen.
            if (drawCrit1)
            {
                yCritMax = details.CalculateDisplayVerticalPixelIndex(details.Parameter.ParameterProperties.CriticalMaximum);
                drawCrit1 = details.IsYValueWithinTraceArea(border, yCritMax);
                yCritMin = details.CalculateDisplayVerticalPixelIndex(details.Parameter.ParameterProperties.CriticalMinimum);
                drawCrit2 = details.IsYValueWithinTraceArea(border, yCritMin);
            }

            int yWarnMax = 0;
            int yWarnMin = 0;
            var drawWarn1 = details.Parameter.ParameterProperties.ShowWarningLimits;
            var drawWarn2 = details.Parameter.ParameterProperties.ShowWarningLimits;
            if (drawWarn1)
            {
                yWarnMax = details.CalculateDisplayVerticalPixelIndex(details.Parameter.ParameterProperties.WarningMaximum);
                drawWarn1 = details.IsYValueWithinTraceArea(border, yWarnMax);
                yWarnMin = details.CalculateDisplayVerticalPixelIndex(details.Parameter.ParameterProperties.WarningMinimum);
                drawWarn2 = details.IsYValueWithinTraceArea(border, yWarnMin);
            }

            GraphicsInterval extents = details.CalculateParameterXExtents(border);

            // Every line spans the parameter's x extents, and all critical lines share one dash
            // style shifted by the current critical start offset.
            if (drawCrit1 || drawCrit2)
            {
                var style = LineStyle.CreateCustomOffset(LineStyle.Custom4On5Off, this.limitsOffsets.DashLineCriticalStartOffset);

                if (drawCrit1)
                {
                    limits.Add(new LimitsData { Line = new GraphicsLine(extents.Start, yCritMax, extents.End, yCritMax), Style = style });
                }
                if (drawCrit2)
                {
                    limits.Add(new LimitsData { Line = new GraphicsLine(extents.Start, yCritMin, extents.End, yCritMin), Style = style });
                }
            }

            if (drawWarn1 || drawWarn2)
            {
                var style = LineStyle.CreateCustomOffset(LineStyle.Custom2On7Off, this.limitsOffsets.DashLineWarningStartOffset);

                if (drawWarn1)
                {
                    limits.Add(new LimitsData { Line = new GraphicsLine(extents.Start, yWarnMax, extents.End, yWarnMax), Style = style });
                }
                if (drawWarn2)
                {
                    limits.Add(new LimitsData { Line = new GraphicsLine(extents.Start, yWarnMin, extents.End, yWarnMin), Style = style });
                }
            }

            // Markers come from a comma-separated string parsed with the invariant culture, so "."
            // is the decimal point. For example, "1.5,abc, 3" yields markers at 1.5 and 3, and an
            // empty string yields none because its single empty entry fails to parse.
            var additionalMarkers = details.Parameter.ParameterProperties.AdditionalMarkers.Split(',');
            foreach (var marker in additionalMarkers)
            {
                if (Double.TryParse(marker, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double markerValue))
                {
                    var yMarker = details.CalculateDisplayVerticalPixelIndex(markerValue);

                    // A marker is kept only if its pixel row is inside the trace area, and it is
                    // drawn dotted.
                    if (details.IsYValueWithinTraceArea(border, yMarker))
                    {
                        limits.Add(new LimitsData { Line = new GraphicsLine(extents.Start, yMarker, extents.End, yMarker), Style = LineStyle.Dot });
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilt by each Update and read by Draw.
        /// </summary>
        private readonly IList<LimitsData> limits = new List<LimitsData>();
        private readonly ILimitsOffsets limitsOffsets;
        private AtlasColor traceColour;

        private struct LimitsData
        {
            public GraphicsLine Line;
            public LineStyle Style;
        }
    }

    sealed class LimitsOffsets : ILimitsOffsets
    {
        #region Constructor

        public LimitsOffsets()
        {
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Both offsets start at 0 and change only through UpdateCriticalWarningLineStartOffsets.
        /// </summary>
        public int DashLineCriticalStartOffset { get; private set; }

        public int DashLineWarningStartOffset { get; private set; }

        // Utility method to update the start offsets of the critical and warning dashed lines,
        // used when the timebase moves, so the dashes look as if they are animating, and sync with the traces.
        public void UpdateCriticalWarningLineStartOffsets(int timebaseSamplesIntervalMovedBy)
        {
            // The C# remainder keeps the sign of the dividend, so a backward move can give a
            // negative value; adding the pattern length maps it into 0 to length - 1. For example,
            // with a length of 9, offset 2 moved by -5 gives -3, which is stored as 6.
            int tempVal = (DashLineCriticalStartOffset + timebaseSamplesIntervalMovedBy) % dashLineCriticalReset;

            if (tempVal >= 0)
            {
                DashLineCriticalStartOffset = tempVal;
            }
            else
            {
                DashLineCriticalStartOffset = tempVal + dashLineCriticalReset;
            }

            // The warning offset wraps the same way against its own pattern length.
            tempVal = (DashLineWarningStartOffset + timebaseSamplesIntervalMovedBy) % dashLineWarningReset;

            if (tempVal >= 0)
            {
                DashLineWarningStartOffset = tempVal;
            }
            else
            {
                DashLineWarningStartOffset = tempVal + dashLineWarningReset;
            }
        }

        #endregion Public methods


        #region Fields

        //  Keep track of the start offsets of the critical and warning dashed lines,
        //  so they will look as they are animating, and sync with the traces.
        private readonly int dashLineCriticalReset = LineStyle.Custom4On5Off.Length;
        private readonly int dashLineWarningReset = LineStyle.Custom2On7Off.Length;

        #endregion Fields
    }
}
