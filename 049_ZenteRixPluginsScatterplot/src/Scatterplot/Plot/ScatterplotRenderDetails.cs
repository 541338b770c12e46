/*
 * Turns one scatterplot data set into renderable lines, symbols or pixels and adds them to shared
 * render lists. Update does the producing work: it copies the current draw style, clears or
 * resizes cached buffers, then walks the x, y, z and timestamp arrays. It colors each point from
 * the color bar or the set's own color and files it at the front of a buffer, or at the back when
 * it lies inside the reference cursor range. GenerateGraphics and GetGraphicsCount read those
 * buffers with the same copied style, so they reflect the last Update. Style and size changes take
 * effect on the next Update.
 */
#pragma warning disable AD0001 // Analyzer 'System.Reactive.Analyzers.ObservableAnalyzer' threw an exception of type 'System.IndexOutOfRangeException' with message 'Index was outside the bounds of the array.'.

using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Plot
{
    /// <summary>
    /// Holds the cached render output for one display set, rebuilt by Update and consumed by
    /// GenerateGraphics and GetGraphicsCount.
    /// </summary>
    internal sealed class ScatterplotRenderDetails : IScatterplotRenderDetails
    {
        private readonly IDisplayBorder border;
        private readonly IScatterplotDisplayModel displayModel;
        /// <summary>
        /// When true, points go to the symbol list as-is; when false, points and crosses are
        /// expanded into lines by Draw.
        /// </summary>
        private readonly bool drawWithSymbols;
        /// <summary>
        /// Guards the hand-off of drawStyleDetailsConfig to drawStyleDetailsToDraw, so the
        /// multi-field struct is never read while UpdateDrawStyle is writing it.
        /// </summary>
        private readonly object drawStyleDetailsLock = new object();
        private readonly IGraphicsFactory graphicsFactory;
        private readonly ILogger logger;

        private GraphicsSize crossSize;
        private ScatterplotDrawStyle drawStyle;

        /// <summary>
        /// Latest style built by UpdateDrawStyle; only read under drawStyleDetailsLock, when Update
        /// copies it.
        /// </summary>
        private DrawStyleDetails drawStyleDetailsConfig;

        /// <summary>
        /// Style copy taken at the start of Update; every later step, including GenerateGraphics
        /// and GetGraphicsCount, uses this copy, so all of them agree until the next Update.
        /// </summary>
        private DrawStyleDetails drawStyleDetailsToDraw;

        /// <summary>
        /// Lowest filled index of the in-cursor-range part of lines, filled downward from
        /// maxDataPointCount; equal to maxDataPointCount means that part is empty.
        /// </summary>
        private int inCursorRangeDataLinesEnd;
        private int inCursorRangeDataSymbolsEnd;

        /// <summary>
        /// Records which kind of pixel map is cached so AllocateGraphics can replace it when the
        /// required kind changes.
        /// </summary>
        private bool isPixelMapOrdered;
        private GraphicsSize largePointCrossSize;

        /// <summary>
        /// Shared by two parts: out-of-range lines fill indexes 0 to linesCount-1 upward, in-range
        /// lines fill downward from the end. Each point adds at most one line, so the two parts
        /// never overlap.
        /// </summary>
        private ColoredEntity<GraphicsLine>[] lines;

        private int linesCount;

        /// <summary>
        /// Point count of the data set from the last Update; also the size the line and symbol
        /// arrays must reach.
        /// </summary>
        private int maxDataPointCount;

        /// <summary>
        /// Pixel buffer used only when neither lines nor symbols are drawn; null in line mode.
        /// </summary>
        private IPixelMap pixels;

        private int symbolCount;

        /// <summary>
        /// Laid out like lines: out-of-range symbols from index 0 up to symbolCount, in-range
        /// symbols downward from the end.
        /// </summary>
        private ColoredEntity<GraphicsPoint>[] symbols;

        public ScatterplotRenderDetails(
            ILogger logger,
            IDisplayBorder border,
            IScatterplotDisplaySet displaySet,
            IScatterplotDisplayModel displayModel,
            IGraphicsFactory graphicsFactory,
            GraphicsSize crossSize,
            GraphicsSize largePointCrossSize,
            bool isInPrintMode,
            bool drawWithSymbols)
        {
            this.logger = logger;
            this.border = border;
            this.DisplaySet = displaySet;
            this.displayModel = displayModel;
            this.graphicsFactory = graphicsFactory;

            this.crossSize = crossSize;
            this.largePointCrossSize = largePointCrossSize;
            this.drawWithSymbols = drawWithSymbols;

            // Sets ColorInfo at construction, so it has a value even before any refresh.
            this.RefreshColor(isInPrintMode);
        }

        public ColorDetails ColorInfo { get; private set; }

        public IScatterplotDisplaySet DisplaySet { get; }

        public ScatterplotDrawStyle DrawStyle
        {
            get => this.drawStyle;
            set
            {
                // UpdateDrawStyle runs only on a real change; either way the new style reaches the
                // buffers only on the next Update.
                if (this.drawStyle != value)
                {
                    this.drawStyle = value;
                    this.UpdateDrawStyle();
                }
            }
        }
        public Guid Identifier => this.DisplaySet.InstanceIdentifier;

        public bool IsDrawable
        {
            get
            {
                // With a z axis only the first two parameter controllers must be present and
                // available; otherwise every slot must be filled and the parameters synchronised.
                if (this.DisplaySet.UseZAxis)
                {
                    return this.Visible &&
                           this.DisplaySet.ParameterCount > 1 &&
                           this.DisplaySet.ParameterControllers[0] != null &&
                           this.DisplaySet.ParameterControllers[1] != null &&
                           this.DisplaySet.ParameterControllers[0].IsAvailable &&
                           this.DisplaySet.ParameterControllers[1].IsAvailable;
                }

                return this.Visible &&
                       this.DisplaySet.ParameterCount == this.DisplaySet.Capacity &&
                       this.DisplaySet.ParameterControllers.All(pc => pc != null) &&
                       this.DisplaySet.AreParametersSynchronised;
            }
        }

        public bool IsSelected => this.DisplaySet.IsSelected;

        public bool Visible { get; set; }

        public IScatterplotAxis XAxis { get; set; }

        public IScatterplotAxis YAxis { get; set; }

        public void GenerateGraphics(
            ClientDetails clientDetails,
            IList<ColoredEntity<GraphicsLine>> linesToRender,
            IList<ColoredEntity<GraphicsPoint>> symbolsToRender)
        {
            // maxDataPointCount is zero before the first Update, after ResetCaches, and for an
            // empty data set; then nothing is emitted.
            if (this.maxDataPointCount == 0)
            {
                return;
            }

            // Out-of-range lines come first, so the in-cursor-range entries added next follow them
            // in the list.
            if (this.linesCount > 0)
            {
                for (int i = 0; i < this.linesCount; i++)
                {
                    linesToRender.Add(this.lines[i]);
                }
            }

            if (this.inCursorRangeDataLinesEnd < this.maxDataPointCount)
            {
                // Reads the back part from the top down, which is the order Update wrote it, since
                // each in-range entry went one slot below the previous.
                for (int i = this.maxDataPointCount - 1; i >= this.inCursorRangeDataLinesEnd; i--)
                {
                    linesToRender.Add(this.lines[i]);
                }
            }

            // Each cached pixel becomes a point or a cross through Draw; the loop ends when
            // GetPixelAndNextPixelIndex returns a negative index.
            if (this.pixels != null)
            {
                int pixelIndex = this.pixels.FirstPixelIndex;
                while (pixelIndex >= 0)
                {
                    pixelIndex = this.pixels.GetPixelAndNextPixelIndex(pixelIndex, out int pixelX, out int pixelY, out AtlasColor color);
                    this.Draw(clientDetails, linesToRender, pixelX, pixelY, color);
                }
            }

            // In line-and-cross styles these symbols are the crosses; with drawWithSymbols false
            // Draw turns each into two lines.
            if (this.symbolCount > 0)
            {
                for (int i = 0; i < this.symbolCount; i++)
                {
                    ColoredEntity<GraphicsPoint> symbol = this.symbols[i];

                    if (this.drawWithSymbols)
                    {
                        symbolsToRender.Add(symbol);
                    }
                    else
                    {
                        this.Draw(clientDetails, linesToRender, symbol.Entity.X, symbol.Entity.Y, symbol.Color);
                    }
                }
            }

            if (this.inCursorRangeDataSymbolsEnd < this.maxDataPointCount)
            {
                for (int i = this.maxDataPointCount - 1; i >= this.inCursorRangeDataSymbolsEnd; i--)
                {
                    ColoredEntity<GraphicsPoint> symbol = this.symbols[i];
                    if (this.drawWithSymbols)
                    {
                        symbolsToRender.Add(symbol);
                    }
                    else
                    {
                        this.Draw(clientDetails, linesToRender, symbol.Entity.X, symbol.Entity.Y, symbol.Color);
                    }
                }
            }
        }

        /// <summary>
        /// Looks the color bar up by this set's identifier; a missing entry is logged and yields
        /// null, which makes Update stop early.
        /// </summary>
        public IColorBarViewModel GetColorBar()
        {
            if (this.displayModel.ColorBars.TryGetValue(this.Identifier, out IColorBarViewModel colorBar))
            {
                return colorBar;
            }

            this.logger.Error("Failed to find color bar for parameter set " + this.Identifier);
            return null;
        }

        /// <summary>
        /// Builds one threshold per color bar segment and normalizes them to 0..1 using the bar's
        /// axis range. GetColorInfo searches the result with a descending comparer, so it relies on
        /// segment values falling from first to last.
        /// </summary>
        public List<float> GetColorMap(IColorBarViewModel colorBar)
        {
            // Null or empty segments give a null map, which GetColorInfo treats as no color bar.
            if (colorBar?.Segments == null ||
                colorBar.Segments?.Count <= 0)
            {
                return null;
            }

            double[] colorValues = new double[colorBar.Segments?.Count ?? 0];

            if (colorBar.Type == ColorBarType.Discrete)
            {
                // Each discrete threshold is the midpoint of a segment and the one before it.
                // Example: segment values 10, 6, 2 give thresholds 8 and 4 for indexes 1 and 2.
                for (int i = 1; i < colorBar.Segments?.Count; i++)
                {
                    double deltaMidPoint = (colorBar.Segments[i - 1].Value - colorBar.Segments[i].Value) / 2.0;
                    colorValues[i] = colorBar.Segments[i].Value + deltaMidPoint;
                }

                // The top threshold is raised to the axis maximum if that is higher, so values up
                // to the axis top land in the first segment.
                colorValues[0] = Math.Max(colorBar.Segments[0].Value, colorBar.AxisMaxValue);
            }
            else
            {
                // Interior continuous thresholds are the segment values unchanged; the first and
                // last are set after the loop. With a single segment, the last assignment
                // overwrites slot 0 with that segment's own value.
                for (int i = 1; i < colorBar.Segments?.Count - 1; i++)
                {
                    colorValues[i] = colorBar.Segments[i].Value;
                }

                colorValues[0] = Math.Max(colorBar.Segments[0].Value, colorBar.AxisMaxValue);
                colorValues[colorValues.Length - 1] = colorBar.Segments[colorValues.Length - 1].Value;
            }

            return Normalization.Normalize(colorValues,
                    colorBar.AxisMinValue,
                    colorBar.AxisMaxValue,
                    0.0,
                    1.0)
                .ToList();
        }

        /// <summary>
        /// Predicts how many entries GenerateGraphics will add, using the same counters and style
        /// copy. Example in line mode: maxDataPointCount 10, linesCount 4 and
        /// inCursorRangeDataLinesEnd 7 give 4 + 3 = 7 lines.
        /// </summary>
        public void GetGraphicsCount(out int lineToRenderCount, out int symbolsToRenderCount)
        {
            lineToRenderCount = 0;
            symbolsToRenderCount = 0;

            if (this.drawStyleDetailsToDraw.DrawLine)
            {
                lineToRenderCount = this.linesCount;
                if (this.inCursorRangeDataLinesEnd < this.maxDataPointCount)
                {
                    lineToRenderCount += this.maxDataPointCount - this.inCursorRangeDataLinesEnd;
                }

                // In line mode with crosses and no symbol rendering, each stored cross symbol adds
                // two lines.
                if (!this.drawWithSymbols && this.drawStyleDetailsToDraw.DrawCross)
                {
                    lineToRenderCount += (this.symbolCount + this.maxDataPointCount - this.inCursorRangeDataSymbolsEnd) * 2;
                }
            }
            else if (!this.drawWithSymbols)
            {
                // In pixel mode each cached pixel becomes one line for a point or two lines for a
                // cross, matching what Draw emits.
                if (this.pixels == null)
                {
                    lineToRenderCount = 0;
                }
                else if (this.drawStyleDetailsToDraw.DrawPoint)
                {
                    lineToRenderCount = this.pixels.Count;
                }
                else if (this.drawStyleDetailsToDraw.DrawCross)
                {
                    lineToRenderCount = this.pixels.Count * 2;
                }
            }

            // Symbol count is the front part plus the back part, e.g. symbolCount 4 and end index
            // 7 of 10 give 7.
            if (this.drawWithSymbols)
            {
                symbolsToRenderCount = this.symbolCount;
                if (this.inCursorRangeDataSymbolsEnd < this.maxDataPointCount)
                {
                    symbolsToRenderCount += this.maxDataPointCount - this.inCursorRangeDataSymbolsEnd;
                }
            }
        }

        public bool IsDataPointVisible(IColorBarViewModel colorBar,
            List<float> colorMap,
            float zCoord)
        {
            // Without a color bar every point counts as visible.
            if (colorBar == null)
            {
                return true;
            }

            ColorDetails colorDetails = GetColorInfo(colorBar, colorMap, zCoord);
            return colorDetails.Visible;
        }

        public void RefreshColor(bool isInPrintMode)
        {
            // In print mode the set's color is swapped for its print color; the color is always
            // marked visible.
            this.ColorInfo = new ColorDetails(isInPrintMode
                ? AtlasColors.GetPrintColour(this.DisplaySet.Color)
                : this.DisplaySet.Color, true);
        }

        /// <summary>
        /// Unlike ClearGraphics, this drops every buffer and sets maxDataPointCount to zero.
        /// Clearing isPixelMapOrdered together with pixels means the next allocation builds a new
        /// map.
        /// </summary>
        public void ResetCaches()
        {
            this.pixels = null;

            this.lines = null;
            this.linesCount = 0;

            this.symbols = null;
            this.symbolCount = 0;

            this.isPixelMapOrdered = false;

            this.maxDataPointCount = 0;

            this.inCursorRangeDataLinesEnd = 0;
            this.inCursorRangeDataSymbolsEnd = 0;
        }

        public void Update(IGraphicsConversions conversions,
            IScatterplotDataSet dataSet,
            bool hasZAxis,
            bool isReferenceCursorEnabled,
            long dataPoint,
            double referenceCursorDataPoint)
        {
            // Must be set before ClearGraphics, which uses it as the starting index of both
            // in-range parts.
            this.maxDataPointCount = dataSet.NumDataPoints;

            // Check if Draw Style updated
            lock (this.drawStyleDetailsLock)
            {
                // From here on only drawStyleDetailsToDraw is used, so a style change made
                // meanwhile waits for the next Update.
                this.drawStyleDetailsToDraw = this.drawStyleDetailsConfig;
            }
            this.ClearGraphics();

            if (this.maxDataPointCount == 0)
            {
                return;
            }

            IColorBarViewModel colorBar = this.GetColorBar();
            if (colorBar == null)
            {
                return;
            }

            // May be null when the bar has no segments; GetColorInfo then returns a default
            // visible color.
            List<float> colorMap = this.GetColorMap(colorBar);

            // The cursor range spans the two cursor positions in either order and is compared
            // directly with point timestamps.
            double startCursorDataPoint = Math.Min(referenceCursorDataPoint, dataPoint);
            double endCursorDataPoint = Math.Max(referenceCursorDataPoint, dataPoint);

            this.AllocateGraphics(hasZAxis, isReferenceCursorEnabled, conversions.ClientDetails.PixelWidth, conversions.ClientDetails.PixelHeight, out IPixelMap inCursorRangePixels);

            unsafe
            {
                // Pins the four arrays so they can be read through pointers in step; the loop
                // reads NumDataPoints entries from each.
                fixed (long* timestamps = dataSet.Timestamps)
                fixed (float* xCoords = dataSet.XCoords)
                fixed (float* yCoords = dataSet.YCoords)
                fixed (float* zCoords = dataSet.ZCoords)
                {
                    var timestamp = timestamps;
                    var xCoord = xCoords;
                    var yCoord = yCoords;
                    var zCoord = zCoords;

                    // Hold the last accepted point, in data and pixel coordinates, so each new
                    // point can be joined to it. Skipped points never update them, so the line
                    // bridges over them.
                    GraphicsDoublePoint? previousDataPoint = null;
                    bool isPreviousDataPointDrawable = false;
                    GraphicsPoint? previousPixelPoint = null;
                    GraphicsDoubleRectangle doubleBorder = new GraphicsDoubleRectangle(this.border.Left, this.border.Top, this.border.Right, this.border.Bottom);

                    for (int i = 0; i < this.maxDataPointCount; i++)
                    {
                        float xCoordValue = *xCoord++;
                        float yCoordValue = *yCoord++;
                        float zCoordValue = *zCoord++;
                        long timestampValue = *timestamp++;

                        // A zero timestamp marks a point with no value; it is skipped without
                        // becoming the previous point.
                        if (timestampValue == 0)
                        {
                            // Invalid data point, e.g. N/A
                            continue;
                        }

                        // With a z axis the color comes from the color bar segment for the z
                        // value; hidden segments and negative z values make the point invisible
                        // and skipped.
                        ColorDetails colorDetails = hasZAxis
                            ? GetColorInfo(colorBar, colorMap, zCoordValue)
                            : this.ColorInfo;
                        if (colorDetails.Visible == false)
                        {
                            continue;
                        }

                        // The pixel point is produced even when the point lies outside the border
                        // or the client area; only the return value marks it undrawable.
                        bool isPixelPointDrawable = DataPointToGraphicsPoint(conversions, this.border, xCoordValue, yCoordValue, out GraphicsPoint pixelPoint);

                        {
                            bool isInCursorRange = true;
                            // With the cursor off every point counts as in range, keeps the full
                            // color, and still goes to the front part of the buffers.
                            if (isReferenceCursorEnabled)
                            {
                                if (timestampValue < startCursorDataPoint || timestampValue > endCursorDataPoint)
                                {
                                    isInCursorRange = false;
                                }
                            }
                            AtlasColor colorToDraw = isInCursorRange
                                ? colorDetails.Color
                                : colorDetails.DimmedColor;

                            if (this.drawStyleDetailsToDraw.DrawLine)
                            {
                                // Forward-only styles join a point to its predecessor only when x
                                // does not decrease; the first point always qualifies.
                                bool drawLine = previousDataPoint == null
                                                || !this.drawStyleDetailsToDraw.ForwardOnly
                                                || xCoordValue >= previousDataPoint.Value.X;
                                bool isClipped = true;

                                // The first point has no predecessor, so its line starts and ends
                                // at the same pixel.
                                GraphicsLine drawnLine = new GraphicsLine(previousPixelPoint ?? pixelPoint, pixelPoint);
                                if (previousDataPoint != null)
                                {
                                    // When both ends are inside the border the pixel line is used
                                    // as-is. Otherwise the data segment is clipped to the border
                                    // and its ends converted again; if Clamp returns false the
                                    // line is dropped.
                                    if (isPreviousDataPointDrawable == false || isPixelPointDrawable == false)
                                    {
                                        // Newly entered or exiting border, do clipping
                                        GraphicsDoubleLine oldDataLine = new GraphicsDoubleLine(previousDataPoint.Value, new GraphicsDoublePoint(xCoordValue, yCoordValue));
                                        isClipped = doubleBorder.Clamp(oldDataLine, out GraphicsDoubleLine clippedDataLine);
                                        if (isClipped)
                                        {
                                            DataPointToGraphicsPoint(conversions, this.border, (float)clippedDataLine.Start.X, (float)clippedDataLine.Start.Y, out GraphicsPoint start);
                                            DataPointToGraphicsPoint(conversions, this.border, (float)clippedDataLine.End.X, (float)clippedDataLine.End.Y, out GraphicsPoint end);
                                            drawnLine = new GraphicsLine(start, end);
                                        }
                                    }
                                }

                                ColoredEntity<GraphicsLine> drawnLineE = new ColoredEntity<GraphicsLine>(drawnLine, colorToDraw);
                                // In-range entries fill from the end downward so that
                                // GenerateGraphics can emit them after all out-of-range entries.
                                if (isReferenceCursorEnabled && isInCursorRange)
                                {
                                    if (drawLine && isClipped)
                                    {
                                        this.lines[--this.inCursorRangeDataLinesEnd] = drawnLineE;
                                    }

                                    // Crosses in line styles are stored as symbols only for points
                                    // inside the border and the client area.
                                    if (isPixelPointDrawable && this.drawStyleDetailsToDraw.DrawCross)
                                    {
                                        ColoredEntity<GraphicsPoint> symbol = new ColoredEntity<GraphicsPoint>(pixelPoint, colorToDraw);
                                        this.symbols[--this.inCursorRangeDataSymbolsEnd] = symbol;
                                    }
                                }
                                else
                                {
                                    if (drawLine && isClipped)
                                    {
                                        this.lines[this.linesCount++] = drawnLineE;
                                    }

                                    if (isPixelPointDrawable && this.drawStyleDetailsToDraw.DrawCross)
                                    {
                                        ColoredEntity<GraphicsPoint> symbol = new ColoredEntity<GraphicsPoint>(pixelPoint, colorToDraw);
                                        this.symbols[this.symbolCount++] = symbol;
                                    }
                                }
                            }
                            else if (isPixelPointDrawable)
                            {
                                if (this.drawWithSymbols)
                                {
                                    ColoredEntity<GraphicsPoint> symbol = new ColoredEntity<GraphicsPoint>(pixelPoint, colorToDraw);
                                    if (isReferenceCursorEnabled && isInCursorRange)
                                    {
                                        this.symbols[--this.inCursorRangeDataSymbolsEnd] = symbol;
                                    }
                                    else
                                    {
                                        this.symbols[this.symbolCount++] = symbol;
                                    }
                                }
                                else
                                {
                                    if (isReferenceCursorEnabled && isInCursorRange)
                                    {
                                        // In-range pixels go to a separate map that is copied into
                                        // the main map after the loop.
                                        inCursorRangePixels[pixelPoint.X, pixelPoint.Y] = colorToDraw;
                                    }
                                    else
                                    {
                                        this.pixels[pixelPoint.X, pixelPoint.Y] = colorToDraw;
                                    }
                                }
                            }
                        }

                        // Updated for every accepted point, drawable or not, so clipping can find
                        // where a line leaves or enters the border.
                        previousDataPoint = new GraphicsDoublePoint(xCoordValue, yCoordValue);
                        isPreviousDataPointDrawable = isPixelPointDrawable;
                        previousPixelPoint = pixelPoint;
                    }
                }
            }

            {
                // Copying in-range pixels last lets them overwrite any dimmed pixel at the same
                // position in the main map.
                if (inCursorRangePixels != null)
                {
                    int pixelIndex = inCursorRangePixels.FirstPixelIndex;
                    while (pixelIndex >= 0)
                    {
                        pixelIndex = inCursorRangePixels.GetPixelAndNextPixelIndex(pixelIndex, out int pixelX, out int pixelY, out AtlasColor color);
                        this.pixels[pixelX, pixelY] = color;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the stored bar only if the stored entry is still the one GetColorBar returns at
        /// that moment; otherwise the failure is logged.
        /// </summary>
        public void UpdateColorBar(IColorBarViewModel colorBar)
        {
            if (!this.displayModel.ColorBars.TryUpdate(this.Identifier, colorBar, this.GetColorBar()))
            {
                this.logger.Error("Failed to update color bar for parameter set " + this.Identifier);
            }
        }

        /// <summary>
        /// New cross sizes are turned into style details at once but, like style changes, are only
        /// drawn after the next Update.
        /// </summary>
        public void UpdateSizes(GraphicsSize newCrossSize, GraphicsSize newLargePointCrossSize)
        {
            this.crossSize = newCrossSize;
            this.largePointCrossSize = newLargePointCrossSize;
            this.UpdateDrawStyle();
        }
        public void UpdateDrawStyle()
        {
            // The details are built outside the lock; the lock only covers the store, which Update
            // reads under the same lock.
            DrawStyleDetails newDrawStyleDetails = UpdateDrawStyle(this.drawStyle, this.largePointCrossSize, this.crossSize);
            lock (this.drawStyleDetailsLock)
            {
                this.drawStyleDetailsConfig = newDrawStyleDetails;
            }
        }
        /// <summary>
        /// Makes sure the buffers needed by the copied style exist and are large enough. Arrays are
        /// reused when long enough; the in-cursor-range pixel map is fresh on every call.
        /// </summary>
        private void AllocateGraphics(bool hasZAxis, bool isReferenceCursorEnabled, int pixelWidth, int pixelHeight, out IPixelMap inCursorRangePixels)
        {
            inCursorRangePixels = null;
            if (this.drawStyleDetailsToDraw.DrawLine)
            {
                if (this.lines == null || this.lines.Length < this.maxDataPointCount)
                {
                    this.lines = new ColoredEntity<GraphicsLine>[this.maxDataPointCount];
                }
            }
            else if (!this.drawWithSymbols)
            {
                // An ordered pixel map is requested when there is a z axis or a reference cursor;
                // otherwise an unordered one is used.
                bool isOrdered = hasZAxis || isReferenceCursorEnabled;

                // The cached map is replaced when missing, when the client size changed, or when
                // the needed kind differs from the cached one.
                if (this.pixels == null ||
                    this.pixels.Width != pixelWidth ||
                    this.pixels.Height != pixelHeight ||
                    this.isPixelMapOrdered != isOrdered)
                {
                    if (isOrdered)
                    {
                        this.pixels = this.graphicsFactory.CreateOrderedPixelMap(pixelWidth, pixelHeight);
                        this.isPixelMapOrdered = true;
                    }
                    else
                    {
                        this.pixels = this.graphicsFactory.CreateUnorderedPixelMap(pixelWidth, pixelHeight);
                        this.isPixelMapOrdered = false;
                    }
                }

                if (isReferenceCursorEnabled)
                {
                    inCursorRangePixels = this.graphicsFactory.CreateOrderedPixelMap(pixelWidth, pixelHeight);
                }
            }

            // Symbols are needed in symbol mode and for crosses in line styles; this matches the
            // buffers that ClearGraphics keeps.
            if (this.drawWithSymbols || (this.drawStyleDetailsToDraw.DrawLine && this.drawStyleDetailsToDraw.DrawCross))
            {
                if (this.symbols == null || this.symbols.Length < this.maxDataPointCount)
                {
                    this.symbols = new ColoredEntity<GraphicsPoint>[this.maxDataPointCount];
                }
            }
        }

        /// <summary>
        /// Empties both parts of each buffer by resetting their counters and drops buffers the
        /// copied style does not use. Setting the end indexes to maxDataPointCount makes the
        /// in-range parts empty.
        /// </summary>
        private void ClearGraphics()
        {
            this.linesCount = 0;
            this.inCursorRangeDataLinesEnd = this.maxDataPointCount;

            this.symbolCount = 0;
            this.inCursorRangeDataSymbolsEnd = this.maxDataPointCount;

            if (this.drawStyleDetailsToDraw.DrawLine)
            {
                this.pixels = null;
            }
            else
            {
                this.lines = null;
                // Outside line mode the pixel map is cleared and kept, so AllocateGraphics can
                // reuse it when size and kind still match.
                this.pixels?.Clear();
            }

            if (!this.drawWithSymbols &&
                (!this.drawStyleDetailsToDraw.DrawLine || !this.drawStyleDetailsToDraw.DrawCross))
            {
                this.symbols = null;
            }
        }

        /// <summary>
        /// Converts a data point to pixels and reports whether it can be drawn. The point must lie
        /// inside the data border, where Bottom is the lower y limit and Top the upper one, and its
        /// pixel inside the client area.
        /// </summary>
        private static bool DataPointToGraphicsPoint(IGraphicsConversions conversions, IDisplayBorder border,
            float xCoordValue, float yCoordValue, out GraphicsPoint point)
        {
            point = new GraphicsPoint(conversions.DataToPixelX(xCoordValue), conversions.DataToPixelY(yCoordValue));
            if (xCoordValue < border.Left
                || xCoordValue > border.Right
                || yCoordValue < border.Bottom
                || yCoordValue > border.Top
                || point.X < 0
                || point.X >= conversions.ClientDetails.PixelWidth
                || point.Y < 0
                || point.Y >= conversions.ClientDetails.PixelHeight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expands one position into lines: a small point becomes a zero-length line, a cross
        /// becomes one horizontal and one vertical line. Cross ends are clamped to the client area.
        /// </summary>
        private void Draw(ClientDetails clientDetails, ICollection<ColoredEntity<GraphicsLine>> linesToRender,
            int xPixel, int yPixel, AtlasColor color)
        {
            if (this.drawStyleDetailsToDraw.DrawPoint)
            {
                linesToRender.Add(new ColoredEntity<GraphicsLine>(
                    new GraphicsLine(xPixel, yPixel, xPixel, yPixel), color));
            }
            if (this.drawStyleDetailsToDraw.DrawCross)
            {
                int xMinus = clientDetails.ClampX(xPixel - this.drawStyleDetailsToDraw.CrossSizeToDraw.Width);
                int yMinus =
                    clientDetails.ClampY(yPixel - this.drawStyleDetailsToDraw.CrossSizeToDraw.Height);
                int xPlus = clientDetails.ClampX(xPixel + this.drawStyleDetailsToDraw.CrossSizeToDraw.Width);
                int yPlus =
                    clientDetails.ClampY(yPixel + this.drawStyleDetailsToDraw.CrossSizeToDraw.Height);
                linesToRender.Add(new ColoredEntity<GraphicsLine>(
                    new GraphicsLine(xMinus, yPixel, xPlus, yPixel), color));
                linesToRender.Add(new ColoredEntity<GraphicsLine>(
                    new GraphicsLine(xPixel, yMinus, xPixel, yPlus), color));
            }
        }

        /// <summary>
        /// Maps a z value to the segment whose threshold it reaches. A missing or empty map gives a
        /// default visible color, and a negative value gives an invisible transparent color.
        /// </summary>
        private static ColorDetails GetColorInfo(IColorBarViewModel colorBar, List<float> colorMap, float colorValue)
        {
            int colorSegmentCount = colorMap?.Count ?? 0;
            if (colorSegmentCount <= 0 || colorMap == null)
            {
                return new ColorDetails(new AtlasColor(), true);
            }

            if (colorValue >= 0)
            {
                int colorIndex = colorMap.BinarySearch(colorValue, new DescendingComparer<float>());
                if (colorIndex < 0)
                {
                    // A miss returns the complement of the insertion index; Abs minus 2 turns that
                    // into the insertion index minus one. Example: map 1.0, 0.6, 0.2 and value 0.5
                    // give insertion 2, result -3, index 1. Value 1.2 gives -1 and is clamped to
                    // 0.
                    colorIndex = Math.Abs(colorIndex) - 2;
                }

                colorIndex = ValidateColorIndex(colorIndex, colorSegmentCount);
                IColorBarSegmentViewModel segmentViewModel = colorBar.Segments[colorIndex];
                return new ColorDetails(segmentViewModel.Color, !segmentViewModel.IsHidden);
            }

            return new ColorDetails(AtlasColors.Transparent, false);
        }

        /// <summary>
        /// Turns a style into flags and a cross size; point and line styles leave the size unset,
        /// and an unknown style throws.
        /// </summary>
        private static DrawStyleDetails UpdateDrawStyle(ScatterplotDrawStyle drawStyle, GraphicsSize largePointCrossSize, GraphicsSize crossSize)
        {
            DrawStyleDetails result = new DrawStyleDetails();
            switch (drawStyle)
            {
                case ScatterplotDrawStyle.Line:
                    result.DrawLine = true;
                    break;

                case ScatterplotDrawStyle.SmallPoint:
                    result.DrawPoint = true;
                    break;

                case ScatterplotDrawStyle.LargePoint:
                    result.DrawCross = true;
                    result.CrossSizeToDraw = largePointCrossSize;
                    break;

                case ScatterplotDrawStyle.Cross:
                    result.DrawCross = true;
                    result.CrossSizeToDraw = crossSize;
                    break;

                case ScatterplotDrawStyle.LineAndCross:
                    result.DrawLine = true;
                    result.DrawCross = true;
                    result.CrossSizeToDraw = crossSize;
                    break;

                case ScatterplotDrawStyle.LineForwardOnly:
                    result.DrawLine = true;
                    result.ForwardOnly = true;
                    break;

                case ScatterplotDrawStyle.LineAndCrossForwardOnly:
                    result.DrawLine = true;
                    result.DrawCross = true;
                    result.CrossSizeToDraw = crossSize;
                    result.ForwardOnly = true;
                    break;

                default:
                    throw new NotSupportedException("Unrecognized scatterplot draw style: " + drawStyle);
            }

            return result;
        }

        /// <summary>
        /// Clamps an index to 0..segmentCount-1, so values above the first threshold or below the
        /// last still pick the end segments.
        /// </summary>
        private static int ValidateColorIndex(int index, int segmentCount)
        {
            int lastSegmentIndex = segmentCount - 1;

            if (index < 0)
            {
                index = 0;
            }
            else if (index > lastSegmentIndex)
            {
                index = lastSegmentIndex;
            }

            return index;
        }

        #region Nested types

        /// <summary>
        /// Flags decoded from the draw style; any mix is allowed, and CrossSizeToDraw is only read
        /// when DrawCross is set.
        /// </summary>
        private struct DrawStyleDetails
        {
            public bool DrawLine;
            public bool DrawPoint;
            public bool DrawCross;
            public bool ForwardOnly;
            public GraphicsSize CrossSizeToDraw;
        }

        #endregion
    }
}
