/*
 * Draws the background grid of the waveform trace area and its interval label. Grid keeps display
 * flags set through its two setters. On each graphics draw it reads the context's border, axis and
 * colour state, queues the label text, and hands line drawing to a GridDrawingHelper. Horizontal
 * lines come from the y-scale positions or from an even split of the area height. Vertical lines
 * come from the timebase's interval markers or from stepping across the area in axis units.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Grid : WaveformGraphicsItemBase, IGrid
    {
        #region Constructor

        public Grid(ILogger logger, IWaveformScene target, IGraphicsContext context, IYScales yScales,
            ITimebase timebase, IGridDrawingHelper gridDrawingHelper)
            : base(logger, target, context)
        {
            this.yScales = yScales;
            this.gridDrawingHelper = gridDrawingHelper;
            this.timebase = timebase;
        }

        #endregion Constructor

        #region Public methods

        public void SetDisplayConfiguration(bool enableGridScrolling)
        {
            this.enableGridScrolling = enableGridScrolling;
        }

        /// <summary>
        /// AllLines turns on both directions, Horizontal or Vertical turns on only one, and any
        /// other mode turns both off. Until this is first called, every flag is false, so draws
        /// queue only the label.
        /// </summary>
        public void SetDisplayProperties(GridDisplayMode mode, bool alignGridToYScale)
        {
            gridShowHorizontalLines = mode == GridDisplayMode.AllLines || mode == GridDisplayMode.Horizontal;
            gridShowVerticalLines = mode == GridDisplayMode.AllLines || mode == GridDisplayMode.Vertical;
            alignGridYScales = alignGridToYScale;
        }

        #endregion Public methods

        #region Protected methods

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            // Skips the whole draw, label included, while the context reports the display area as
            // invalid.
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            // create labels

            var border = Context.Border;

            var traceAreaLeft = border.TraceArea.Left;
            var traceAreaRight = border.TraceArea.Right;
            var traceAreaTop = border.TraceArea.Top;
            var traceAreaBottom = border.TraceArea.Bottom;
            var traceAreaWidth = border.TraceArea.Width;
            var traceAreaHeight = border.TraceArea.Height;

            var top = border.GetCell(BorderSide.Top, 0).Extents.Top;
            // The label shows the grid interval with an "s" suffix on a time axis and an "m"
            // suffix in generic x-axis mode, using each value's default ToString formatting.
            var labelToDraw = (!Context.IsGenericXAxisMode) ? "Grid: " + Context.XAxisIntervalAndSpacing.GridIntervalInSeconds.ToString() + "s" : "Grid: " + Context.XAxisIntervalAndSpacing.GridIntervalInGenericXAxis.ToString() + "m";

            byte alpha;
            AtlasColor color;
            // Print output uses black at alpha 180, and screen output uses the foreground colour
            // at alpha 56. The alpha goes into the line colour only; the label gets the base
            // colour unchanged.
            if (Context.IsInPrintMode)
            {
                alpha = 180;
                color = AtlasColors.Black;
            }
            else
            {
                alpha = 56;
                color = Context.ForegroundColor;
            }
            // The label is queued in the context's text item pool rather than drawn here. It sits
            // 225 DIPs right of the trace area's left edge, on the top edge of the top border cell
            // this item reserves.
            Context.TextItemPool.AddItemToPool(traceAreaLeft + graphics.DipToPixels(225), top, labelToDraw, color, false);

            var gridColor = new AtlasColor(alpha, color.R, color.G, color.B);

            if (gridShowHorizontalLines)
            {
                // With alignment on, one line is drawn at each y-scale position; otherwise the
                // helper splits the area height evenly.
                if (alignGridYScales)
                {
                    // draw grid horizontal lines aligned with yscales
                    gridDrawingHelper.DrawHorizontalLines(graphics, traceAreaLeft, traceAreaRight, yScales.GetYScalePositions(), gridColor);
                }
                else
                {
                    // draw horizontal gridlines
                    gridDrawingHelper.DrawGridHorizontalLines(graphics, traceAreaLeft, traceAreaRight,
                            traceAreaTop, traceAreaBottom, traceAreaHeight, gridColor);
                }
            }

            if (gridShowVerticalLines)
            {
                // Scrolling mode reuses the timebase's marker x positions, so the lines move with
                // the axis; otherwise the helper derives positions from the axis start and the
                // per-pixel interval.
                if (enableGridScrolling)
                {
                    // draw grid vertical lines aligned with timebase
                    gridDrawingHelper.DrawVerticalLines(graphics, traceAreaTop, traceAreaBottom, timebase.IntervalMarkerXLocations, gridColor);
                }
                else
                {
                    // draw vertical gridlines
                    gridDrawingHelper.DrawGridVerticalLines(graphics, traceAreaLeft, traceAreaTop,
                            traceAreaBottom, traceAreaWidth, gridColor);
                }
            }
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
            => RenderType.Graphics;

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            // Reserves top-side cell 0 at one font line high, which gives the label its row in
            // OnDrawGraphics.
            int textHeight = Context.Font.PixelHeight;
            border.RegisterCell(BorderSide.Top, 0, textHeight);
        }

        #endregion Protected methods

        #region Fields

        private readonly IGridDrawingHelper gridDrawingHelper;
        private readonly ITimebase timebase;
        private readonly IYScales yScales;

        private bool alignGridYScales;
        private bool enableGridScrolling;
        private bool gridShowHorizontalLines;
        private bool gridShowVerticalLines;

        #endregion Fields
    }

    // Provides methods to help draw Grids based on the options on Grid Display
    internal sealed class GridDrawingHelper : IGridDrawingHelper
    {
        #region Constructor

        /// <summary>
        /// The context supplies the axis mode, the grid intervals and the timebase data for
        /// DrawGridVerticalLines; the other drawing methods use only their arguments.
        /// </summary>
        public GridDrawingHelper(IGraphicsContext context)
        {
            this.context = context;
        }

        #endregion Constructor

        #region Public methods

        // Draws horizontal grid lines within the area identified by the parameters passed into this method.
        public void DrawGridHorizontalLines(IGraphics graphics, int traceAreaLeft, int traceAreaRight, int traceAreaTop,
            int traceAreaBottom, int traceAreaHeight, AtlasColor color)
        {
            // The spacing is a fifth of the height, computed in floating point. For example,
            // height 500 and top 40 give spacing 100 and lines at 140, 240, 340 and 440.
            double intervalPixels = (traceAreaHeight / GridUnitPixelInterval);
            double gridLineToDraw = traceAreaTop + intervalPixels;

            // Draw internal lines...

            for (int i = 0; i < GridInternalHorizontalLineCount; i++)
            {
                // Ends the drawing as soon as a line would land on or beyond either edge. A zero
                // height gives zero spacing, so the first line falls on the top edge and nothing
                // is drawn.
                if ((gridLineToDraw <= traceAreaTop) || (gridLineToDraw >= traceAreaBottom))
                {
                    return;
                }

                DrawGridLine(graphics, Orientation.Horizontal, (int)gridLineToDraw, traceAreaLeft, traceAreaRight, color);

                gridLineToDraw += intervalPixels;
            }
        }

        // Draws vertical grid lines within the area identified by the parameters passed into this method.
        public void DrawGridVerticalLines(IGraphics graphics, int traceAreaLeft, int traceAreaTop, int traceAreaBottom,
            int traceAreaWidth, AtlasColor color)
        {
            long gridNanoInterval;
            long gridLineInterval;

            if (context.IsGenericXAxisMode)
            {
                gridNanoInterval = context.XAxisIntervalAndSpacing.GridNanoIntervalInGenericXAxis;
                gridLineInterval = gridNanoInterval;
            }
            else
            {
                gridNanoInterval = context.XAxisIntervalAndSpacing.GridNanoIntervalInSeconds;
                gridLineInterval = gridNanoInterval;
            }

            // With a zero interval the step test below would pass at every pixel, so nothing is
            // drawn in that case.
            if (gridLineInterval == 0)
            {
                return;
            }

            double samplesXAxisInterval = context.TimebaseData.XAxisNanoInterval;

            // xPos tracks the axis value of the current pixel column and lastPos the value of the
            // last line. Both start at the axis start, so the first line lands one full interval
            // in rather than at the left edge.
            double xPos = context.TimebaseData.XAxisStartNanoValue; // This is where we are in our actual samples list
            double lastPos = xPos;

            for (int i = 0; i < traceAreaWidth; i++)
            {
                // For example, with 1000 axis units per pixel and an interval of 10000, pixel 10
                // is the first where xPos reaches lastPos + 10000. So a line goes at left + 10,
                // the next at left + 20, and so on. At most one line is drawn per pixel column.
                if (xPos >= (lastPos + gridLineInterval))
                {
                    int gridPosition = traceAreaLeft + i;
                    // Bottom is passed as the lower bound and top as the upper, which DrawGridLine
                    // turns into a span from top + 1 to bottom - 1.
                    DrawGridLine(graphics, Orientation.Vertical, gridPosition, traceAreaBottom, traceAreaTop, color);
                    lastPos += gridLineInterval;
                }

                xPos += samplesXAxisInterval;
            }
        }

        // Draws horizontal grid lines at specified positions within the area identified by the parameters
        // passed into this method.
        public void DrawHorizontalLines(IGraphics graphics, int traceAreaLeft, int traceAreaRight, System.Collections.Generic.IEnumerable<int> locations, AtlasColor color)
        {
            foreach (var gridLineToDraw in locations)
            {
                DrawGridLine(graphics, Orientation.Horizontal, gridLineToDraw, traceAreaLeft, traceAreaRight, color);
            }
        }

        // Draws vertical grid lines at specified positions within the area identified by the parameters
        // passed into this method.
        public void DrawVerticalLines(IGraphics graphics, int traceAreaTop, int traceAreaBottom, System.Collections.Generic.IEnumerable<int> locations, AtlasColor color)
        {
            foreach (var gridPosition in locations)
            {
                DrawGridLine(graphics, Orientation.Vertical, gridPosition, traceAreaTop, traceAreaBottom, color);
            }
        }

        #endregion Public methods

        #region Private methods

        // Draws a grid line in the specifed orientation at the specified position within the area identified by lowerBound and upperBound
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void DrawGridLine(IGraphics graphics, Orientation orientation, int gridPosition, int lowerBound, int upperBound, AtlasColor color)
        {
            // Horizontal lines run along x from lowerBound + 1 to upperBound - 1, and vertical
            // lines run along y from upperBound + 1 to lowerBound - 1. The argument order each
            // caller picks decides which end gets each one-pixel offset.
            if (orientation == Orientation.Horizontal)
            {
                graphics.Draw(lowerBound + 1, gridPosition, upperBound - 1, gridPosition, color);
            }
            else
            {
                graphics.Draw(gridPosition, upperBound + 1, gridPosition, lowerBound - 1, color);
            }
        }

        #endregion Private methods

        #region Fields

        private readonly IGraphicsContext context;

        /// <summary>
        /// Four internal lines spaced a fifth of the height apart split the area into five equal
        /// bands.
        /// </summary>
        private const int GridInternalHorizontalLineCount = 4;
        private const double GridUnitPixelInterval = 5d;

        #endregion Fields
    }
}
