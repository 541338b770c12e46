using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Timebase : WaveformGraphicsItemBase, ITimebase
    {
        private const int CircuitStripeHeight = 10;
        private const int CircuitStripePadding = 6;
        private const int CircuitStripeYAxisOffset = 20;

        private readonly IList<GraphicsLine> intervalMarkerLines;
        private readonly IList<GraphicsLine> lapMarkerLines;
        private readonly IList<GraphicsLine> lapSectorMarkersLines;
        private readonly IList<SectorMarkerLine> lapSectorMarkers;

        private AtlasColor circuitStripeSectorMarkerLineColor;
        private ICircuitStripeDataProvider circuitStripeDataProvider;
        private LapMarker[] lapMarkers = new LapMarker[0];
        private int lapMarkerCount;
        private bool circuitStripeEnabled;
        private bool showLapMarkers;
        private bool showDateMarker;
        private DateTime sessionEpochDate;
        private TimeOption xAxisTimeOption;

        public Timebase(ILogger logger, IWaveformScene scene, IGraphicsContext context) : base(logger, scene, context)
        {
            this.intervalMarkerLines = new List<GraphicsLine>();
            this.lapMarkerLines = new List<GraphicsLine>();
            this.lapSectorMarkersLines = new List<GraphicsLine>();
            this.lapSectorMarkers = new List<SectorMarkerLine>();
        }

        public IEnumerable<int> IntervalMarkerXLocations
        {
            get
            {
                return intervalMarkerLines.Select(a => a.Start.X);
            }
        }

        /// <summary>
        /// Display date marker.
        /// </summary>
        /// <param name="updatedShowDateMarker">Boolean to determine to show date marker</param>
        public void UpdateDateMarker(bool updatedShowDateMarker)
        {
            this.showDateMarker = updatedShowDateMarker;
        }

        /// <summary>
        /// Display lap markers.
        /// </summary>
        /// <param name="lapMarkerPool">Lap Marker pool.</param>
        /// <param name="shouldShowLapMarkers">Boolean to determine to show lap markers</param>
        public void UpdateLapMarkers(LapMarkerPool lapMarkerPool, bool shouldShowLapMarkers)
        {
            this.lapMarkerCount = lapMarkerPool.GetCopyOfItems(ref this.lapMarkers);
            this.showLapMarkers = shouldShowLapMarkers;
        }

        /// <summary>
        /// Update the session epoch date.
        /// </summary>
        /// <param name="updatedSessionEpochDate">The updated session epoch date.</param>
        public void UpdateSessionEpochDate(DateTime updatedSessionEpochDate)
        {
            this.sessionEpochDate = updatedSessionEpochDate;
        }

        /// <summary>
        /// Set the flag Circuit Stripe to display or hide on the Session Trace Display.
        /// </summary>
        /// <param name="enabled">value to enable or disable Circuit Stripe Display on the Session Trace Display.</param>
        public void SetCircuitStripe(bool enabled)
        {
            this.circuitStripeEnabled = enabled;
            if (enabled)
            {
                var baseColor = this.Context.ForegroundColor;
                // The sector lines use the foreground colour with alpha 56. This is only refreshed
                // when the stripe is enabled.
                this.circuitStripeSectorMarkerLineColor = new AtlasColor(56, baseColor.R, baseColor.G, baseColor.B);
            }
        }

        /// <summary>
        /// Set the circuit stripe data provider on the context for the current dataset.
        /// </summary>
        /// <param name="circuitStripeDataProvider">The circuit stripe data provider.</param>
        public void SetCircuitStripeDataProvider(ICircuitStripeDataProvider circuitStripeDataProvider)
        {
            this.circuitStripeDataProvider = circuitStripeDataProvider;
        }

        /// <summary>
        /// Set the x axis time option.
        /// </summary>
        /// <param name="timeOption">time option: UTC or Lap</param>
        public void SetXAxisTimeOption(TimeOption timeOption)
        {
            this.xAxisTimeOption = timeOption;
        }

        #region Protected Methods

        /// <summary>
        /// Called to draw.
        /// </summary>
        /// <param name="graphics">The graphics instance.</param>
        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            var color = Context.ForegroundColor;

            foreach (var intervalMarkerLine in this.intervalMarkerLines)
            {
                graphics.Draw(intervalMarkerLine, LineStyle.Solid, 1, color);
            }

            foreach (var lapMarkerLine in this.lapMarkerLines)
            {
                graphics.Draw(lapMarkerLine, LineStyle.CustomDash5On2Off, 1, color);
            }

            foreach (var lapSectorMarker in this.lapSectorMarkers)
            {
                graphics.Draw(lapSectorMarker.Line, lapSectorMarker.Color);
            }

            if (this.lapSectorMarkersLines.Any())
            {
                foreach (var lapSectorMarkerLine in this.lapSectorMarkersLines)
                {
                    graphics.Draw(lapSectorMarkerLine, LineStyle.CustomDash5On2Off, 1, this.circuitStripeSectorMarkerLineColor);
                }
            }
        }

        /// <summary>
        /// Called to update.
        /// </summary>
        /// <param name="measurement">The graphics measurement instance.</param>
        /// <returns>render type</returns>
        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            // If the dataset is null, there's nothing to do.
            if (Context.TimebaseData == null)
            {
                // With no data, the lap count is reset but the existing line lists are left as
                // they are.
                this.lapMarkerCount = 0;
                return RenderType.None;
            }

            this.intervalMarkerLines.Clear();
            this.lapMarkerLines.Clear();
            this.lapSectorMarkers.Clear();
            this.lapSectorMarkersLines.Clear();
            BuildTimebase();

            return RenderType.Draw;
        }

        /// <summary>
        /// Called to update the border.
        /// </summary>
        /// <param name="measurement">The graphics measurement instance.</param>
        /// <param name="border">The border configuration instance.</param>
        /// <param name="firstPass">True if this is the first pass.</param>
        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            // Each border row is the font height plus 2 px of padding.
            int fontHeight = Context.Font.PixelHeight + 2;

            if (circuitStripeEnabled)
            {
                border.RegisterCell(BorderSide.Top, 0, fontHeight + CircuitStripeHeight + CircuitStripePadding);
            }

            // First cell is the target interval.
            border.RegisterCell(BorderSide.Bottom, showDateMarker ? fontHeight : 0, fontHeight);

            // Second cell is the date.
            if (showDateMarker)
            {
                border.RegisterCell(BorderSide.Bottom, 0, fontHeight);
            }
        }

        #endregion // Protected Methods

        #region Private Methods

        /// <summary>
        /// Builds the demarcation lines that tell marks time.
        /// </summary>
        private void BuildTimebase()
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            var borderExtents = Context.Border;
            int x = borderExtents.TraceArea.Left;
            int xMax = borderExtents.TraceArea.Right;
            int y = borderExtents.TraceArea.Top;
            int yMax = borderExtents.TraceArea.Bottom;
            int width = borderExtents.TraceArea.Width;
            int fontHeight = Context.Font.PixelHeight + 2;
            // y2 is the top of the target-interval cell plus 2. It must use the same offset that
            // OnUpdateBorder registered (fontHeight when the date row is shown, 0 otherwise), or
            // the lookup would return a different cell.
            int y2 = borderExtents.GetCell(BorderSide.Bottom, showDateMarker ? fontHeight : 0).Extents.Top + 2;
            int nextLapMarkerIndex = 0;
            long currentLapMarkerAxisValue = 0;
            int lapDisplayMinimumXToDrawMarkerText = x;

            bool inTimeMode = Context.IsGenericXAxisMode == false;
            double timeIntervalMarkerOffset = 0;
            bool intervalOffsetAlreadySet = false;
            bool shouldConsiderDrawingPreviousIntervalMarker = false;

            double intervalAxisWidth = Context.TimebaseData.XAxisNanoInterval;
            double axisValueAtTrailingSideOfTraceArea = Context.TimebaseData.XAxisStartNanoValue;
            double lapBoxAxisValueAtTrailingSideOfTraceArea = Context.TimebaseData.OverlayLapBoxedEventsStartNanoValue;

            // Both running values start one interval before the trace start, because the loop adds
            // the interval before it uses them. The first pixel therefore sees exactly
            // XAxisStartNanoValue.
            double axisValueAtPixel = axisValueAtTrailingSideOfTraceArea - intervalAxisWidth;
            double axisValueAtPixelWithMultilap = lapBoxAxisValueAtTrailingSideOfTraceArea - intervalAxisWidth;

            // divide the timebase marks into evenly spaced lines
            long timebaseMarkerDivider = GetTimebaseMarkerDivider(inTimeMode);
            // A zero divider would make the marker division undefined, so nothing is built in that
            // case.
            if (timebaseMarkerDivider == 0)
            {
                return;
            }

            // markerDivisor is the index of the first interval boundary at or after the trace
            // start; a marker is emitted each time the pixel's value (plus offset) crosses the
            // next whole multiple, and the index then advances by one. For example, a start of
            // 12.4e9 ns with a 1e9 divider gives 12.4, so the first marker falls at the pixel
            // whose value reaches 13e9.
            double markerDivisor = axisValueAtTrailingSideOfTraceArea / timebaseMarkerDivider;
            double intervalWidth = (double)Context.XAxisIntervalAndSpacing.GridIntervalInGenericXAxis;
            List<string> drawnLapSectorNameList = new List<string>();

            long lastAbsoluteAxisValue = Scene.BoxedTimebaseData.XAxisStartNanoValue;

            for (int logicalX = x; logicalX < xMax; logicalX++)
            {
                axisValueAtPixel += intervalAxisWidth;
                axisValueAtPixelWithMultilap += intervalAxisWidth;

                bool moreLapChecksNeeded = true;
                int currentLapMarkerIndex = nextLapMarkerIndex;
                // Lap markers are scanned from the first one not yet passed, so each marker is
                // handled once as x advances. This relies on lapMarkers being ordered by axis
                // value. On exit, currentLapMarkerIndex is the first lap beyond this pixel, or
                // lapMarkerCount if none is.
                for (; currentLapMarkerIndex < this.lapMarkerCount; currentLapMarkerIndex++)
                {
                    currentLapMarkerAxisValue = GetLapMarkerAxisValue(inTimeMode, currentLapMarkerIndex);
                    // This matches laps that start between the trace start and the current pixel.
                    // A lap whose start lies before the trace area is skipped, but
                    // nextLapMarkerIndex still only moves past laps that matched.
                    if (currentLapMarkerAxisValue >= axisValueAtTrailingSideOfTraceArea && currentLapMarkerAxisValue <= axisValueAtPixel)
                    {
                        if (!inTimeMode)
                        {
                            // We just passed the X Axis value for the start of the lap.
                            // That means that this particular lap is about to start.  So, we need to
                            // determine the offset value for the markers (because a lap may start in the
                            // middle of the timebase width.
                            timeIntervalMarkerOffset += GetXAxisMappingOffsetForNewLap(currentLapMarkerIndex, axisValueAtPixel, timebaseMarkerDivider, timeIntervalMarkerOffset);
                            intervalOffsetAlreadySet = true;
                        }

                        if (showLapMarkers)
                        {
                            DrawLapMarker(y, yMax, logicalX);
                            lapDisplayMinimumXToDrawMarkerText = DrawLapDisplayNameAndGetNextLapDisplayMinimumStartIndex(y, logicalX, currentLapMarkerIndex, lapDisplayMinimumXToDrawMarkerText);
                        }

                        nextLapMarkerIndex = currentLapMarkerIndex + 1;
                    }

                    // Once a lap starts beyond this pixel, no later lap can match yet.
                    // moreLapChecksNeeded then stays true only when every remaining lap has
                    // already been passed, and that flag is passed on as "isLastLap".
                    if (currentLapMarkerAxisValue > axisValueAtPixel)
                    {
                        moreLapChecksNeeded = false;
                        break;
                    }
                }

                // Draw the sector of the lap based on the circuit stripe
                if (Context.ShowCircuitStripe)
                {
                    var lapSectorMarker = default(SectorMarker);

                    // Single lap display will Always use cursor position to determine if circuit strip sectors needs to be drawn.
                    if (Context.DrawLeftToRight)
                    {
                        if (Context.PointData.CursorPoint > axisValueAtPixel)
                        {
                            lapSectorMarker = GetSectorInLap(currentLapMarkerIndex, axisValueAtPixel, inTimeMode);
                        }
                    }
                    else
                    {
                        lapSectorMarker = GetSectorInLap(currentLapMarkerIndex, axisValueAtPixel, inTimeMode);
                    }

                    if (lapSectorMarker != null)
                    {
                        // eg. 37-22.113 where 22.113 is the distance
                        string lapSectorName = currentLapMarkerIndex.ToString() + "-" + lapSectorMarker.Distance.ToString(CultureInfo.InvariantCulture);
                        bool lapSectorNameDrawn = drawnLapSectorNameList.Contains(lapSectorName);
                        if (!lapSectorNameDrawn)
                        {
                            drawnLapSectorNameList.Add(lapSectorName);
                        }

                        DrawSector(y, yMax, logicalX, lapSectorMarker.Color, !lapSectorNameDrawn,
                                    this.Context.ShowCircuitStripeLabels ? lapSectorMarker.SectorLabel : null);
                    }
                }

                // The integer cast floors the quotient before the comparison, so a marker fires
                // only once a whole boundary has been reached. At most one marker is emitted per
                // pixel, because markerDivisor advances by one each time.
                if ((long)((axisValueAtPixel + timeIntervalMarkerOffset) / timebaseMarkerDivider) >= markerDivisor)
                {
                    double offsetLapStartTime = GetOffsetLapStart(currentLapMarkerIndex);

                    // If we just passed the X Axis value for the start of the lap, the markers will not always start at adjusted value.
                    // We need to make sure the markers will always start at 1s intervals.
                    if (!inTimeMode && !intervalOffsetAlreadySet)
                    {
                        // In generic axis mode with no lap start seen yet, the first crossing only
                        // sets the phase: the offset shifts the grid so that boundaries line up
                        // with the lap's own zero. No marker is drawn on this pass, and the
                        // skipped one is handled by ConsiderDrawingPreviousIntervalMarker on the
                        // next crossing.
                        timeIntervalMarkerOffset += (timebaseMarkerDivider - (offsetLapStartTime % timebaseMarkerDivider));
                        shouldConsiderDrawingPreviousIntervalMarker = true;
                        intervalOffsetAlreadySet = true;
                    }
                    else
                    {
                        DrawIntervalMarker(yMax, logicalX);

                        if (Context.XAxisIntervalAndSpacing.GridIntervalIsValid)
                        {
                            if (inTimeMode)
                            {
                                double axisValue;
                                if (Context.DrawLeftToRight && Context.PointData.CursorPoint < axisValueAtPixel)
                                {
                                    // To the right of the cursor in left-to-right mode, the label
                                    // uses the multilap overlay values. In lap-time mode it is
                                    // made relative to the overlay start.
                                    axisValue = xAxisTimeOption == TimeOption.LapTime ? axisValueAtPixelWithMultilap - Scene.BoxedTimebaseData.OverlayLapBoxedEventsStartNanoValue : axisValueAtPixelWithMultilap;
                                }
                                else
                                {
                                    if (xAxisTimeOption == TimeOption.LapTime)
                                    {
                                        // Time of day: 04:37:15.0000
                                        // LapTime: 00:37:15.0000
                                        long lapStartTime = (currentLapMarkerIndex == 0) ? lastAbsoluteAxisValue : GetLapMarkerAxisValue(true, currentLapMarkerIndex - 1);

                                        axisValue = axisValueAtPixel - lapStartTime;
                                    }
                                    else
                                    {
                                        axisValue = axisValueAtPixel;
                                    }
                                }

                                DrawTimebaseIntervalMarkerText(logicalX, y2, axisValue);
                            }
                            else
                            {
                                double displayValue = GetGenericXAxisIntervalMarkerValue(intervalWidth, axisValueAtPixel, offsetLapStartTime);

                                // A generic label is skipped when it would crowd the start of the
                                // next lap, or when the value is negative (before the lap's zero).
                                if (!IsTooCloseToStartOfNextLapToDrawIntervalMarkerText(width, moreLapChecksNeeded, logicalX, axisValueAtPixel, intervalAxisWidth, currentLapMarkerAxisValue) && displayValue >= 0)
                                {
                                    DrawIntervalMarkerText(logicalX, y2, displayValue.ToString());
                                }

                                // If we just passed the X Axis value for the start of the lap, we need to determine whether we should draw an interval marker for
                                // the previous interval.  This is necessary because we reset the interval spacing based on the start of the lap - we don't always line up exactly
                                // because the start doesn't always line up with our interval spacing.
                                if (shouldConsiderDrawingPreviousIntervalMarker)
                                {
                                    ConsiderDrawingPreviousIntervalMarker(yMax, currentLapMarkerIndex, logicalX, y2, displayValue, timebaseMarkerDivider, intervalWidth, intervalAxisWidth);
                                    shouldConsiderDrawingPreviousIntervalMarker = false;
                                }
                            }
                        }
                    }

                    markerDivisor += 1;
                }
            }
        }

        /// <summary>
        /// Get the circuit stripe sector in the lap
        /// </summary>
        /// <param name="lapIndex">Index of current lap</param>
        /// <param name="axisValueAtPixel">Current axis value at pixel</param>
        /// <param name="inTimeMode">Time mode checkbox </param>
        /// <returns>circuit stripe if exist in the lap</returns>
        private SectorMarker GetSectorInLap(int lapIndex, double axisValueAtPixel, bool inTimeMode)
        {
            // Index 0 means no lap start has been passed yet, so there is no lap to look up a
            // sector in. Otherwise the lap in effect is lapIndex - 1.
            if (this.circuitStripeDataProvider == null || lapMarkers.Length == 0 || lapIndex == 0)
            {
                return null;
            }

            var lapMarker = lapMarkers[lapIndex - 1];
            if (lapMarker == null)
            {
                return null;
            }

            var lapTimeOrAbsoluteGenericValue = inTimeMode ? lapMarker.LapStartTimeInNs : lapMarker.LapStartGenericXAxisAbsoluteNanoValue;
            // Lap start time is always passed in, even when in generic mode, and the second
            // argument is the value that matches the current axis mode.
            return this.circuitStripeDataProvider.GetSectorMarkerForLap(lapMarker.LapStartTimeInNs, lapTimeOrAbsoluteGenericValue, axisValueAtPixel);
        }

        /// <summary>
        /// If displaying the data and do not have the data that precedes it, draw the previous interval marker.
        /// </summary>
        /// <param name="traceAreaBottom">y-position of the bottom of the graph</param>
        /// <param name="lapIndex">index of the current lap</param>
        /// <param name="currentX">the current x value</param>
        /// <param name="intervalMarkerTextY">the y value for the interval marker text</param>
        /// <param name="currentMarkerDisplayValue">if displaying second, the corresponding number of seconds</param>
        /// <param name="markerDivider">if in GenericXAxisMode = true, the interval in nanoseconds, otherwise 1s in nanoSeconds</param>
        /// <param name="intervalWidth">1 or the multiple of the graph's x-axis that we want to display</param>
        /// <param name="axisInterval">the millisecond value of the x-axis' interval width</param>
        private void ConsiderDrawingPreviousIntervalMarker(int traceAreaBottom, int lapIndex, int currentX, int intervalMarkerTextY, double currentMarkerDisplayValue, long markerDivider, double intervalWidth, double axisInterval)
        {
            int nextUnverifiedX = currentX;
            double valueToDisplay = 0;
            // This converts one marker interval into a pixel count. For example, a 1e9 ns divider
            // with 1e7 ns per pixel gives 100 px.
            int intervalWidthAsInt = (int)(markerDivider / axisInterval);

            // if displaying x-axis and just started a lap...
            if (currentMarkerDisplayValue == 0 && lapIndex > 0)
            {
                // get the previous lap start
                double previousLapXAxisAbsoluteValueInNano = lapMarkers[lapIndex - 1].LapStartGenericXAxisAbsoluteNanoValue - lapMarkers[lapIndex - 1].LapXAxisStartValue * 1000000000;
                double twoLapStartsBackXAxisAbsoluteValueInNano = 0;
                if (lapIndex >= 2)
                {
                    // get the lap start before the previous lap start
                    twoLapStartsBackXAxisAbsoluteValueInNano = lapMarkers[lapIndex - 2].LapStartGenericXAxisAbsoluteNanoValue - lapMarkers[lapIndex - 2].LapXAxisStartValue * 1000000000;
                }
                // Calculate how many interval points could fit
                double numberOfIntervalPointsForPreviousLap = (previousLapXAxisAbsoluteValueInNano - twoLapStartsBackXAxisAbsoluteValueInNano) / markerDivider;
                int wholeIntervals = (int)numberOfIntervalPointsForPreviousLap;
                double remainingPartialIntervals = numberOfIntervalPointsForPreviousLap - wholeIntervals;

                // and how much space is between the lap's start and x = currentX (the x that's coming up).
                valueToDisplay = (wholeIntervals * intervalWidth);
                nextUnverifiedX -= (int)(intervalWidthAsInt * remainingPartialIntervals);
            }
            else
            {
                // get the previous displayed value
                valueToDisplay = currentMarkerDisplayValue - intervalWidth;
                nextUnverifiedX -= intervalWidthAsInt;
            }

            // and draw that interval marker.
            if (nextUnverifiedX >= 0)
            {
                DrawIntervalMarker(traceAreaBottom, nextUnverifiedX);

                if (Context.XAxisIntervalAndSpacing.GridIntervalIsValid && valueToDisplay >= 0)
                {
                    DrawIntervalMarkerText(nextUnverifiedX, intervalMarkerTextY, valueToDisplay.ToString());
                }
            }
        }

        /// <summary>
        /// Draw the interval marker
        /// </summary>
        /// <param name="traceAreaBottom">y-position of the bottom of the graph</param>
        /// <param name="x">the x-position of the interval marker</param>
        private void DrawIntervalMarker(int traceAreaBottom, int x)
        {
            // The tick is 10 px tall, running from one pixel above the trace bottom upward.
            int yTop = traceAreaBottom - 1;
            int yBottom = yTop - 9;
            var line = new GraphicsLine(x, yTop, x, yBottom);
            this.intervalMarkerLines.Add(line);
        }

        /// <summary>
        /// Draw the interval marker text in the border cell
        /// </summary>
        /// <param name="x">x-position of the text</param>
        /// <param name="y">y-position of the text</param>
        /// <param name="displayValue">string to display</param>
        private void DrawIntervalMarkerText(int x, int y, string displayValue)
        {
            this.Context.TextItemPool.AddItemToPool(x, y, displayValue, this.Context.ForegroundColor, true);
        }

        /// <summary>
        /// Draw the lap display name as string
        /// </summary>
        /// <param name="traceAreaTop">y-position of the top of the graph</param>
        /// <param name="x">x-position to display</param>
        /// <param name="lapIndex">the index of the current lap</param>
        /// <param name="nextLapMarkerStringMinimumStartIndex">index of the lap marker text to be written in the cell</param>
        /// <returns>The new lap marker minimum start index to ensure the next blob's text start is beyond the extent of this blob's text.</returns>
        private int DrawLapDisplayNameAndGetNextLapDisplayMinimumStartIndex(int traceAreaTop, int x, int lapIndex, int nextLapMarkerStringMinimumStartIndex)
        {
            // Lap names are suppressed until x passes the end of the previous name's reserved
            // width, so that overlapping names are not drawn. The returned value is that new
            // limit.
            if (x <= nextLapMarkerStringMinimumStartIndex) return nextLapMarkerStringMinimumStartIndex;

            this.Context.TextItemPool.AddItemToPool(x - 1 + CircuitStripePadding, traceAreaTop + 1, lapMarkers[lapIndex].LapMarkerDisplayText, this.Context.ForegroundColor, true);
            return x - 1 + this.Context.Constants.TimebaseStringLengthLapMarker + CircuitStripeYAxisOffset;
        }

        /// <summary>
        /// Draw the lap marker lines above the graph if ShowLapMarkers = true;
        /// </summary>
        /// <param name="traceAreaTop">y-position of the top of the graph</param>
        /// <param name="traceAreaBottom">y-position of the bottom of the graph</param>
        /// <param name="x">x-position of the lap marker line</param>
        private void DrawLapMarker(int traceAreaTop, int traceAreaBottom, int x)
        {
            int yTop = traceAreaTop + 1;
            int yBottom = traceAreaBottom - 1;
            this.lapMarkerLines.Add(new GraphicsLine(x, yTop, x, yBottom));
        }

        /// <summary>
        /// Draw the sector marker/description above the lap color and optional lap marker lines.
        /// </summary>
        /// <param name="traceAreaTop">y-position of the top of the graph</param>
        /// <param name="traceAreaBottom">y-position of the bottom of the graph</param>
        /// <param name="x">x-position of the lap marker line</param>
        /// <param name="color">The color of the sector the current lap</param>
        /// <param name="drawSectorLine">bool flag if sector line will be drawn</param>
        /// <param name="sectorName">sector description</param>
        private void DrawSector(int traceAreaTop, int traceAreaBottom, int x, AtlasColor color, bool drawSectorLine, string sectorName)
        {
            if (drawSectorLine)
            {
                if (!string.IsNullOrEmpty(sectorName))
                {
                    this.Context.CircuitStripeTextItemPool.AddItemToPool(x + 2, CircuitStripeYAxisOffset, sectorName, color.GetContrastShade(), false);
                }

                // Sector boundary lines start just below the stripe, which sits at
                // CircuitStripeYAxisOffset and is CircuitStripeHeight tall.
                int yTop = CircuitStripeYAxisOffset + 11;
                int yBottom = traceAreaBottom - 1;
                this.lapSectorMarkersLines.Add(new GraphicsLine(x, yTop, x, yBottom));
            }

            var graphicsLine = new GraphicsLine(x, CircuitStripeYAxisOffset, x, CircuitStripeYAxisOffset + CircuitStripeHeight);
            this.lapSectorMarkers.Add(new SectorMarkerLine(graphicsLine, color));
        }

        /// <summary>
        /// Draw timebase interval marker text
        /// </summary>
        /// <param name="x">x-position of the label</param>
        /// <param name="y">y-position of the label</param>
        /// <param name="axisValueAtPixel">the axis value at the pixel</param>
        private void DrawTimebaseIntervalMarkerText(int x, int y, double axisValueAtPixel)
        {
            long roundingDivider = GetRoundingDivider();
            // Dividing and then multiplying as doubles does not truncate. The (long) cast that
            // follows only drops any sub-nanosecond fraction.
            double roundedNano = axisValueAtPixel / roundingDivider;
            roundedNano *= roundingDivider;

            int fontHeight = Context.Font.PixelHeight + 2;
            string strValue = ((long)roundedNano).ToTimeString(this.sessionEpochDate, Context.XAxisIntervalAndSpacing.GridTimebaseLabelNumOfDecimalPlaces);
            if (this.xAxisTimeOption == TimeOption.LapTime)
            {
                // In lap-time mode the first three characters of the time string are removed,
                // which the example above suggests is the hours part.
                strValue = strValue.Substring(3);
            }

            // When the date is shown, the time label moves up one row so that the date can take
            // the lower cell.
            DrawIntervalMarkerText(x, y - (showDateMarker ? fontHeight : 0), strValue);

            if (showDateMarker)
            {
                string dateString = roundedNano.ToDateTimeString(this.sessionEpochDate);
                DrawIntervalMarkerText(x, y, dateString);
            }
        }

        /// <summary>
        /// GetGenericXAxisIntervalMarkerValue
        /// </summary>
        /// <param name="intervalWidth">Number of intervals to display</param>
        /// <param name="currentXAxisValue">Current X Axis value</param>
        /// <param name="lapStartAxisValue">Start axis value for current lap</param>
        /// <returns>the number of the x axis interval to display as text</returns>
        private static double GetGenericXAxisIntervalMarkerValue(double intervalWidth, double currentXAxisValue, double lapStartAxisValue)
        {
            // For sub-unit intervals, the decimal places are taken from the text length. For
            // example, 0.25 gives "0.25", which is 4 characters, so 2 decimal places. Whole
            // intervals are floored to a multiple of intervalWidth, for example 7.8 s with a width
            // of 2 gives 6.
            int decimalPlacesNum = intervalWidth >= 1 ? 0 : intervalWidth.ToString().Length - 2;
            double valueToDisplay = currentXAxisValue - lapStartAxisValue;

            if (decimalPlacesNum == 0)
            {
                return (int)(valueToDisplay / 1000000000 / intervalWidth) * intervalWidth;
            }

            return Math.Round((valueToDisplay / 1000000000 / intervalWidth) * intervalWidth, decimalPlacesNum);
        }

        /// <summary>
        /// Get the lap marker axis value
        /// </summary>
        /// <param name="inTimeMode">Time mode checkbox</param>
        /// <param name="lapIndex">The index of the current lap</param>
        /// <returns>Return the lap start time/lap start generic value</returns>
        private long GetLapMarkerAxisValue(bool inTimeMode, int lapIndex)
        {
            return inTimeMode ? lapMarkers[lapIndex].LapStartTimeInNs : lapMarkers[lapIndex].LapStartGenericXAxisAbsoluteNanoValue;
        }

        /// <summary>
        /// Get the adjusted lap start time
        /// </summary>
        /// <param name="lapIndex">Current lap index number</param>
        /// <returns>Return the lap offset time</returns>
        private double GetOffsetLapStart(int lapIndex)
        {
            if (lapMarkers.Length == 0)
            {
                return 0.0;
            }

            var lapMarker = lapIndex > 0 ? lapMarkers[lapIndex - 1] : lapMarkers[0];
            // This is the lap's generic zero point: its absolute start minus its starting axis
            // value, converted from seconds to ns.
            return lapMarker.LapStartGenericXAxisAbsoluteNanoValue - (lapMarker.LapXAxisStartValue * 1000000000);
        }

        /// <summary>
        /// Get the rounding divider using the GridTimebaseLabelNumOfDecimalPlaces
        /// </summary>
        /// <returns>The rounding divider</returns>
        private long GetRoundingDivider()
        {
            // The divider is 1e5 ns by default, and each extra decimal place from 3 to 5 divides
            // it by ten, giving 1e4, 1e3 and 1e2 ns.
            long roundingDivider = 100000;
            switch (Context.XAxisIntervalAndSpacing.GridTimebaseLabelNumOfDecimalPlaces)
            {
                case 3:
                    return roundingDivider / 10;
                case 4:
                    return roundingDivider / 100;
                case 5:
                    return roundingDivider / 1000;
                default:
                    return roundingDivider;
            }
        }

        /// <summary>
        /// Get the number of nanoseconds that should be divided to determine the next marker.  This will either be
        /// the nanoseconds that span 1 second, or the generic X-axis distance.
        /// </summary>
        /// <param name="inTimeMode">Whether or not we're in time mode (as oppsed to progressive mode).</param>
        /// <returns>The number of nanoseconds in each timebar segment.</returns>
        private long GetTimebaseMarkerDivider(bool inTimeMode)
        {
            return inTimeMode ? Context.XAxisIntervalAndSpacing.GridNanoIntervalInSeconds : Context.XAxisIntervalAndSpacing.GridNanoIntervalInGenericXAxis;
        }

        /// <summary>
        /// When we're in a progressive waveform mode, and before we get to a new lap, we need to not put intervals
        /// in strange spots (i.e., outside the trace or too close to the end).  To do this, we need to figure out a
        /// value to adjust all the evaluations by, so that they line up appropriately.  This will figure out that value,
        /// and return it (in nanoseconds).
        /// </summary>
        /// <param name="lapIndex">The current lap.</param>
        /// <param name="axisValueAtPixel">The axis value at the particular pixel.</param>
        /// <param name="timebaseMarkerDivider">The number of nanoseconds in the X-axis distance.</param>
        /// <param name="timeIntervalMarkerOffset">The current offset (we will be adding to this).</param>
        /// <returns>The duration to offset the timebar, in nanoseconds.</returns>
        private double GetXAxisMappingOffsetForNewLap(int lapIndex, double axisValueAtPixel, long timebaseMarkerDivider, double timeIntervalMarkerOffset)
        {
            // Compute the number of nanoseconds we haven't gone down into the lap yet (the lap for which we are figuring this out).
            double leftOverNanoOverage = axisValueAtPixel - (lapMarkers[lapIndex].LapStartGenericXAxisAbsoluteNanoValue - lapMarkers[lapIndex].LapXAxisStartValue * 1000000000);

            // Compute how many nanoseconds we would have to go from that value to get back into phase with our original phasing for the bars.
            double modifier = timebaseMarkerDivider - ((axisValueAtPixel - leftOverNanoOverage + timeIntervalMarkerOffset) % timebaseMarkerDivider);
            // If this is somehow >= our X-axis distance, that means we should just not make any offset.
            return modifier < timebaseMarkerDivider ? modifier : 0;
        }

        /// <summary>
        /// Check if value too close to start of new lap. This is ultimately a check to not draw the text for the previous lap
        /// if the text is too close. e.g. Grid interval is set to 1s, current display value is 40s, depending on the
        /// space we might not draw the value.
        /// </summary>
        /// <param name="traceAreaWidth">client part of timebase</param>
        /// <param name="isLastLap">Flag that this is the last lap (boolean).</param>
        /// <param name="currentX">Index of the current x position</param>
        /// <param name="axisValueAtCurrentX">Current x position</param>
        /// <param name="intervalWidth">x-axis distance from start to end of trace area in nanoseconds</param>
        /// <param name="nextLapMarkerAxisValue">x-position of next lap</param>
        /// <returns>true if lap is too close to start of next lap</returns>
        private bool IsTooCloseToStartOfNextLapToDrawIntervalMarkerText(int traceAreaWidth, bool isLastLap, int currentX, double axisValueAtCurrentX, double intervalWidth, long nextLapMarkerAxisValue)
        {
            if (isLastLap) return false;

            // This is the distance to the next lap measured in pixels. Labels 40 px or more away,
            // or closer than the space left in the trace area, are drawn.
            double calculatedX = (nextLapMarkerAxisValue - axisValueAtCurrentX) / intervalWidth;

            if (calculatedX >= 40) return false;

            int roomForText = traceAreaWidth - currentX - 1;
            if (calculatedX >= roomForText) return false;

            return true;
        }
        #endregion // Private Methods
    }
}
