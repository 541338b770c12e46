/*
 * Turns one parameter's per-column boxed minimum and maximum values into drawable geometry, then
 * draws it. Update clears the previous result and reads the parameter's display properties. It
 * then walks each pixel column of the parameter's x extents, building a polyline of level runs,
 * steps, sloped segments and vertical min-max bars clipped to a vertical band, plus marker points
 * for columns whose status has IsSelected. Update finishes by deriving the dash offset for the
 * line style. Draw renders whatever state the last Update left, and CopyTraceLines exposes the
 * same geometry as segments.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using SELNEVO.Core;

using TraceLineStyle = ZenteRix.Api.Presentation.TraceLineStyle;

#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Trace : ITrace
    {
        /// <summary>
        /// Marker positions, one or two per IsSelected column, kept only inside the clip band and
        /// refilled by each Update.
        /// </summary>
        private readonly List<GraphicsPoint> samples = new List<GraphicsPoint>();

        private bool drawBox;
        private bool drawCross;
        private bool drawDot;
        private bool drawLine;
        private bool drawSmallPoint;
        /// <summary>
        /// A GraphicsSimplePolyline for width 1 and a GraphicsPolyline otherwise. It is reused
        /// across updates until the width class changes, and stays null until the first Update that
        /// is not hidden.
        /// </summary>
        private IGraphicsPolyline lines;
        private AtlasColor traceColour;
        private LineStyle traceLineStyle;
        private int traceWidth;

        public IReadOnlyList<GraphicsLine> CopyTraceLines()
        {
            // Line styles return the polyline segments. Marker-only styles turn each sample into a
            // zero-length line from the point to itself, so callers receive segments either way.
            if (drawLine)
            {
                if (lines == null)
                {
                    return new List<GraphicsLine>();
                }
                // This is a separate list, so clearing the polyline in a later Update does not
                // empty it.
                List<GraphicsLine> result = new List<GraphicsLine>(lines.Lines().Count);
                result.AddRange(lines.Lines());
                return result;
            }
            else
            {
                List<GraphicsLine> result = new List<GraphicsLine>(samples.Count);
                result.AddRange(samples.Select(sample => new GraphicsLine(sample, sample)));
                return result;
            }
        }

        public void Draw(IGraphics graphics)
        {
            // The polyline goes first so that markers are painted on top of it.
            if (lines != null)
            {
                graphics.Draw(lines, traceLineStyle, traceWidth, traceColour);
            }

            foreach (GraphicsPoint sample in samples)
            {
                DrawSample(graphics, traceColour, sample, drawBox, drawCross, drawSmallPoint, drawDot);
            }
        }

        public void Update(IGraphicsMeasurement measurement, IBorderExtents border, IParameterDetails details)
        {
            // Both outputs are cleared before the hidden check, so a hidden parameter draws
            // nothing while the style flags keep their previous values.
            lines?.Clear();
            samples.Clear();

            IParameterBoxedDataForDisplay parameter = details.Parameter;

            IParameterTraceProperties properties = parameter.ParameterProperties;
            if (properties.IsHidden)
            {
                return;
            }

            bool clipTrace = properties.ClipTrace;
            bool interpolateBetweenSamples = properties.InterpolateBetweenSamples;
            double displayMin = properties.DisplayMinimum;
            double displayMax = properties.DisplayMaximum;
            double scaleFactor = details.ScaleFactor;

            traceWidth = properties.TraceWidth;
            traceColour = details.TraceColour;

            // Widths below 1 are raised to 1 before the polyline type is chosen.
            if (traceWidth < 1)
            {
                traceWidth = 1;
            }

            // The polyline type follows the unscaled width, and a new one is created only when the
            // width class differs from the previous update.
            if (traceWidth == 1)
            {
                if (lines is null || lines is GraphicsPolyline)
                {
                    lines = new GraphicsSimplePolyline();
                }
            }
            else if (lines is null || lines is GraphicsSimplePolyline)
            {
                lines = new GraphicsPolyline();
            }

            // Scaling happens after the polyline choice and truncates, so width 2 at scale 1.5
            // becomes 3, and width 1 at scale 3 draws 3 wide with the simple polyline.
            if (scaleFactor.IsNot(1))
            {
                traceWidth = (int)(traceWidth * scaleFactor);
            }

            // Combined styles set two flags. Box, Cross, Point and Dot set only their marker flag,
            // so they produce no line geometry.
            drawLine = properties.TraceStyle == TraceLineStyle.Line ||
                       properties.TraceStyle == TraceLineStyle.BoxAndLine ||
                       properties.TraceStyle == TraceLineStyle.CrossAndLine;
            drawBox = properties.TraceStyle == TraceLineStyle.Box ||
                      properties.TraceStyle == TraceLineStyle.BoxAndLine;
            drawCross = properties.TraceStyle == TraceLineStyle.Cross ||
                        properties.TraceStyle == TraceLineStyle.CrossAndLine;
            drawSmallPoint = properties.TraceStyle == TraceLineStyle.Point;
            drawDot = properties.TraceStyle == TraceLineStyle.Dot;

            // Without clipping, these extreme starting values are clamped to the trace area's
            // vertical edges, so the band becomes the whole trace area.
            int minY = int.MaxValue;
            int maxY = int.MinValue;

            if (clipTrace)
            {
                // With clipping, the band lies between the pixel rows of the display minimum and
                // maximum, still limited to the trace area.
                minY = details.CalculateDisplayVerticalPixelIndex(displayMin);
                maxY = details.CalculateDisplayVerticalPixelIndex(displayMax);
            }

            GraphicsInterval verticalSide = border.TraceArea.VerticalSide;

            minY = verticalSide.Clamp(minY);
            maxY = verticalSide.Clamp(maxY);

            GraphicsInterval tracesVerticalSide = new GraphicsInterval(minY, maxY);

            // prevLineStart is the start of the open run (null when there is none), and
            // prevLineEnd is its current end. prevVerticalExtents is the y span of the vertical
            // drawn in the previous column, if there was one.
            GraphicsPoint? prevLineStart = null;
            GraphicsPoint prevLineEnd = new GraphicsPoint();

            GraphicsInterval? prevVerticalExtents = null;

            GraphicsInterval xExtents = details.CalculateParameterXExtents(border);

            // Each pixel column maps to one boxed entry, with index 0 at xExtents.Start, so the
            // boxed arrays need at least End minus Start entries.
            for (int x = xExtents.Start; x < xExtents.End; ++x)
            {
                int index = x - xExtents.Start;

                bool hasAudition = parameter.BoxedSampleStatus[index].HasBitFlag(DataStatusType.IsSelected);

                // A column counts as a gap when it lacks IsSelected and its status is not exactly
                // IsSuspect, or when either value is NaN. A gap closes the run and forgets the
                // previous vertical, so the trace breaks there instead of bridging it.
                if (!hasAudition && parameter.BoxedSampleStatus[index] != DataStatusType.IsSuspect ||
                     double.IsNaN(parameter.BoxedScaledMins[index]) ||
                     double.IsNaN(parameter.BoxedScaledMaxs[index]))
                {
                    EndPreviousLine(ref prevLineStart, prevLineEnd, tracesVerticalSide);
                    prevVerticalExtents = null;

                    continue;
                }

                // These are the pixel rows for the column's minimum and maximum; when they are
                // equal, the column is a single point.
                int sampleMinY = details.CalculateDisplayVerticalPixelIndex(parameter.BoxedScaledMins[index]);
                int sampleMaxY = details.CalculateDisplayVerticalPixelIndex(parameter.BoxedScaledMaxs[index]);

                // Markers are recorded only for IsSelected columns, with a second marker only when
                // the maximum row differs from the minimum row.
                if (hasAudition)
                {
                    // add points for the beginning and end of the line
                    AddSample(x, sampleMinY, minY, maxY);

                    if (sampleMinY != sampleMaxY)
                    {
                        AddSample(x, sampleMaxY, minY, maxY);
                    }
                }

                // Marker-only styles need no line geometry, so run tracking is skipped for them.
                if (!drawLine)
                {
                    continue;
                }

                int verticalStartY = sampleMaxY;
                int verticalEndY = sampleMinY;

                if (verticalEndY != verticalStartY)
                {
                    // minY != maxY, which means that we need a vertical line in this place
                    if (prevLineStart.HasValue)
                    {
                        // if we already have a line going, end it
                        EndPreviousLine(ref prevLineStart, prevLineEnd, tracesVerticalSide);

                        // With no vertical in the previous column, a zero-height span at the run's
                        // last row is used, so this column's vertical is stretched to meet where
                        // the run ended.
                        if (!prevVerticalExtents.HasValue)
                        {
                            prevVerticalExtents = new GraphicsInterval(prevLineEnd.Y, prevLineEnd.Y);
                        }
                    }

                    CalculateVerticalExtents(prevVerticalExtents, ref verticalStartY, ref verticalEndY);
                }
                else if (prevLineStart is null)
                {
                    // now we've got a stand-alone point: start a new line from it.
                    CalculateVerticalExtents(prevVerticalExtents, ref verticalStartY, ref verticalEndY);

                    // The run starts at the sample's own row. If the call above stretched the
                    // point toward the previous vertical, start and end now differ, and a
                    // connecting vertical is added below.
                    prevLineStart = new GraphicsPoint(x, verticalEndY);
                    prevLineEnd = prevLineStart.Value;
                }
                else
                {
                    // A run is closed when interpolating and this column is IsSelected, or when
                    // not interpolating and the level changed. Otherwise the run is extended, so
                    // under interpolation consecutive non-selected columns collapse into one
                    // straight segment from the run start to the latest column.
                    if (interpolateBetweenSamples && hasAudition ||
                        !interpolateBetweenSamples && prevLineStart.Value.Y != verticalStartY)
                    {
                        // end the old line
                        int adjustmentY;

                        // Interpolation closes the old run at this column's row, giving a sloped
                        // segment. Step mode closes it level at the old row, and the vertical
                        // added below climbs to the new row; for example, a run at row 40 meeting
                        // row 30 ends at (x, 40) and gets a vertical from 40 to 30.
                        if (interpolateBetweenSamples)
                        {
                            adjustmentY = verticalEndY;
                        }
                        else
                        {
                            // step from the previous level to this sample with a vertical line.
                            verticalStartY = prevLineStart.Value.Y;
                            adjustmentY = verticalStartY;
                        }

                        GraphicsPoint adjustment = new GraphicsPoint(x, adjustmentY);
                        EndPreviousLine(ref prevLineStart, adjustment, tracesVerticalSide);

                        // start a new one
                        prevLineStart = new GraphicsPoint(x, verticalEndY);
                        prevLineEnd = prevLineStart.Value;
                    }
                    else
                    {
                        // set the previous line end to be here.
                        prevLineEnd = new GraphicsPoint(x, verticalEndY);
                    }
                }

                // draw a vertical line at this position, if appropriate
                if (verticalEndY != verticalStartY)
                {
                    AddLine(x, verticalStartY, x, verticalEndY, tracesVerticalSide);

                    // Remembered so that the next column's vertical can be stretched to meet this
                    // one.
                    prevVerticalExtents = new GraphicsInterval(verticalStartY, verticalEndY);
                }
                else
                {
                    prevVerticalExtents = null;
                }
            }

            // Closes any run still open after the last column. The dash offset is computed after
            // this because it depends on the first segment.
            EndPreviousLine(ref prevLineStart, prevLineEnd, tracesVerticalSide);
            traceLineStyle = ToLineStyle(border, details);
        }

        private void AddLine(int startX, int startY, int endX, int endY, GraphicsInterval clipInterval)
        {
            // A segment is dropped only when both ends lie outside the band on the same side;
            // otherwise its ends are clamped to the band's edges.
            int clampedStartY = clipInterval.Clamp(startY);
            int clampedEndY = clipInterval.Clamp(endY);
            // For a band from 100 to 200, a segment from 40 to 80 lies wholly on one side and is
            // dropped. A segment from 40 to 150 becomes 100 to 150, and one from 40 to 250 becomes
            // 100 to 200.
            if (!clipInterval.Contains(startY) && !clipInterval.Contains(endY) &&
                (startY < clampedStartY) == (endY < clampedEndY))
            {
                return;
            }

            startY = clampedStartY;
            endY = clampedEndY;

            // lines is non-null here because Update assigns it before any segment is added.
            lines.Add(startX, startY, endX, endY);
        }

        private void AddSample(int x, int y, int clipMinY, int clipMaxY)
        {
            // Accepts y only between clipMaxY and clipMinY inclusive, so clipMinY is treated as
            // the larger pixel row.
            if (y < clipMaxY || y > clipMinY)
            {
                return;
            }

            samples.Add(new GraphicsPoint(x, y));
        }

        // calculate start and end y values that won't colide with existing vertical lines of this parameter.
        private static void CalculateVerticalExtents(
            GraphicsInterval? prevVerticalExtents,
            ref int verticalStartY,
            ref int verticalEndY)
        {
            if (!prevVerticalExtents.HasValue)
            {
                return;
            }

            // When the two spans overlap, neither branch applies and the extents stay unchanged.
            GraphicsInterval vertExtents = new GraphicsInterval(verticalStartY, verticalEndY);
            // no collision. go with it.
            if (prevVerticalExtents.Value.End < vertExtents.Start)
            {
                // Example: a previous vertical spanning 10 to 20 and this one spanning 30 to 40
                // give 20 to 40, closing the gap between the columns.
                vertExtents = GraphicsInterval.Merge(vertExtents, prevVerticalExtents.Value.End);

                verticalStartY = vertExtents.Start;
                verticalEndY = vertExtents.End;
                return;
            }

            // here, the vert segment is probably below the previous one.
            if (prevVerticalExtents.Value.Start > vertExtents.End)
            {
                vertExtents = GraphicsInterval.Merge(vertExtents, prevVerticalExtents.Value.Start);

                verticalStartY = vertExtents.End;
                verticalEndY = vertExtents.Start;
            }
        }

        /// <summary>
        /// Every enabled marker kind is drawn at the same point; Dot goes through DrawPoint instead
        /// of a symbol.
        /// </summary>
        private static void DrawSample(IGraphics graphics, AtlasColor colour, GraphicsPoint sample, bool drawBox,
            bool drawCross, bool drawSmallPoint, bool drawDot)
        {
            int x = sample.X;
            int y = sample.Y;

            if (drawBox)
            {
                graphics.Draw(SymbolType.Box, x, y, colour);
            }

            if (drawCross)
            {
                graphics.Draw(SymbolType.Cross, x, y, colour);
            }

            if (drawSmallPoint)
            {
                graphics.Draw(SymbolType.Point, x, y, colour);
            }

            if (drawDot)
            {
                graphics.DrawPoint(x, y, colour);
            }
        }

        /// <summary>
        /// Adds the segment from the run start to the given end, then clears the run start through
        /// the ref; with no open run it does nothing. The caller's prevLineEnd is passed by value
        /// and is left as it was.
        /// </summary>
        private void EndPreviousLine(ref GraphicsPoint? prevLineStart, GraphicsPoint prevLineEnd,
            GraphicsInterval clipInterval)
        {
            if (!prevLineStart.HasValue)
            {
                return;
            }

            AddLine(prevLineStart.Value.X, prevLineStart.Value.Y, prevLineEnd.X, prevLineEnd.Y, clipInterval);

            prevLineStart = null;
        }

        private LineStyle ToLineStyle(IBorderExtents border, IParameterDetails details)
        {
            LineStyle result;
            // Presentation styles other than dash, dash-dot and dot come out solid without any
            // offset work.
            switch (details.Parameter.ParameterProperties.LineStyle)
            {
                case Api.Presentation.LineStyle.Dash:
                    result = LineStyle.Dash;
                    break;
                case Api.Presentation.LineStyle.DashDot:
                    result = LineStyle.DotDash;
                    break;
                case Api.Presentation.LineStyle.Dot:
                    result = LineStyle.Dot;
                    break;
                default:
                    return LineStyle.Solid;
            }

            // The pattern length is multiplied by the already scaled trace width.
            int adjust = result.Length * traceWidth;
            IReadOnlyList<GraphicsLine> linesv = lines.Lines();

            // A trace with no segments has nothing to offset, so it falls back to solid.
            if (linesv.Count == 0)
            {
                return LineStyle.Solid;
            }

            // The offset comes from adjust and the first segment's x measured from the trace
            // area's left edge; a zero offset keeps the plain pattern.
            int startX = linesv[0].Start.X - border.TraceArea.Left;
            int offset = details.CalculateTraceLineStyleOffset(adjust, startX);
            return offset == 0 ? result : LineStyle.CreateCustomOffset(result, offset);
        }
    }
}
