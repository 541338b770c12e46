/*
 * Keeps a three-handle gradient line over the waveform trace and reports its slope. Each handle is
 * stored as a point whose X is an x-axis nanosecond value and whose Y is a zoom-independent
 * vertical fraction. OnUpdate turns these into pixel points, registers hit rectangles in the
 * shared interaction pool, and initialises the handles on the first pass where rendering is
 * allowed. OnDrawGraphics then draws from those cached pixel points, so it relies on OnUpdate
 * having run first. Initialise, Refresh and SwingAndResize recompute the slope and raise
 * GradientChanged. Move shifts all three handles without raising it.
 */
using System;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class GradientCursor : WaveformGraphicsItemBase, IGradientCursor
    {
        private readonly ICursorLines cursorLines;
        /// <summary>
        /// Each handle is held twice. The GradientCursorPoint field is the source of truth, and the
        /// GraphicsPoint field is its pixel position, derived again in every OnUpdate.
        /// </summary>
        private GradientCursorPoint centralHandleGradientCursorPoint;
        private GraphicsPoint centralHandleGraphicsPoint;
        private GradientCursorPoint endHandle1GradientCursorPoint;
        private GraphicsPoint endHandle1GraphicsPoint;

        private GradientCursorPoint endHandle2GradientCursorPoint;
        private GraphicsPoint endHandle2GraphicsPoint;
        /// <summary>
        /// Stays false until Initialise runs, which OnUpdate uses to place the handles lazily on
        /// its first rendering pass.
        /// </summary>
        private bool isInitialised;

        public GradientCursor(ILogger logger, IWaveformScene scene, IGraphicsContext context, ICursorLines cursorLines)
            : base(logger, scene, context)
        {
            this.cursorLines = cursorLines;
        }

        /// <summary>
        /// Raised only from RecalculateGradient. It carries the slope and the x-axis range that was
        /// current when the slope was computed.
        /// </summary>
        public event EventHandler<GradientCursorChangedEventArgs> GradientChanged;

        public void Initialise()
        {
            var xAxisNanoLength = GetXAxisNanoLength();
            // The cursor's pixel X is converted to an axis value. For example, an axis from 0 to
            // 1,000,000 ns over a 1000 px trace gives 1000 ns per pixel, so cursor X 500 gives
            // 500,000.
            var startNanoValue = Context.XAxisStartNanoValue + cursorLines.Position.X * GetPixelInterval();
            centralHandleGradientCursorPoint = new GradientCursorPoint(startNanoValue, ApplyZoomSettings(0.5));
            // The ends sit a quarter of the axis length either side of the centre. In the example
            // that is 250,000 and 750,000, with end1 at 0.75 and end2 at 0.25 vertically, which
            // gives a gradient of 1.0.
            endHandle1GradientCursorPoint = new GradientCursorPoint(startNanoValue - (xAxisNanoLength / 4), ApplyZoomSettings(0.75));
            endHandle2GradientCursorPoint = new GradientCursorPoint(startNanoValue + (xAxisNanoLength / 4), ApplyZoomSettings(0.25));
            RecalculateGradient();
            isInitialised = true;
        }

        public void Move(GraphicsPoint graphicsPoint)
        {
            // The centre jumps to the pointer and both ends move by the same X and Y delta. The
            // end-to-end differences are unchanged, so no recalculation is done. For example, a
            // centre move of +1000 ns and +0.1 moves each end by +1000 ns and +0.1.
            var previousCentral = centralHandleGradientCursorPoint;
            centralHandleGradientCursorPoint = GetGradientCursorPointFromGraphicsPoint(graphicsPoint);
            long xDifference = centralHandleGradientCursorPoint.X - previousCentral.X;
            double yDifference = centralHandleGradientCursorPoint.Y - previousCentral.Y;
            long newX = endHandle1GradientCursorPoint.X + xDifference;
            double newY = endHandle1GradientCursorPoint.Y + yDifference;
            endHandle1GradientCursorPoint = new GradientCursorPoint(newX, newY);
            newX = endHandle2GradientCursorPoint.X + xDifference;
            newY = endHandle2GradientCursorPoint.Y + yDifference;
            endHandle2GradientCursorPoint = new GradientCursorPoint(newX, newY);
        }

        public void Refresh()
        {
            RecalculateGradient();
        }

        public void SwingAndResize(InteractionItemType.GradientCursorType handle, GraphicsPoint point)
        {
            GradientCursorPoint cursorPoint = GetGradientCursorPointFromGraphicsPoint(point);
            // Any handle other than End1, including Middle, replaces end2.
            if (handle == InteractionItemType.GradientCursorType.End1)
                endHandle1GradientCursorPoint = cursorPoint;
            else
                endHandle2GradientCursorPoint = cursorPoint;
            // Recalculate the central handle...
            long centralX = (endHandle1GradientCursorPoint.X + endHandle2GradientCursorPoint.X) / 2;
            // The centre becomes the midpoint of the two ends. X uses long division, which
            // truncates: ends at 1 and 4 give 2. Y keeps its fraction.
            double centralY = (endHandle1GradientCursorPoint.Y + endHandle2GradientCursorPoint.Y) / 2;
            centralHandleGradientCursorPoint = new GradientCursorPoint(centralX, centralY);
            RecalculateGradient();
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            // Drawing happens only when the display area is valid and the cursor lines are in
            // gradient mode.
            if (!ShouldRender())
                return;
            // Uses the pixel points cached by the last OnUpdate. A 1 px solid line is drawn first,
            // so the handles are painted over it.
            graphics.DrawLine(endHandle1GraphicsPoint.X, endHandle1GraphicsPoint.Y, endHandle2GraphicsPoint.X,
                endHandle2GraphicsPoint.Y, LineStyle.Solid, 1, Context.ForegroundColor);
            DrawHandles(graphics);
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            if (!ShouldRender())
                return RenderType.FromBackgroundColour;
            // On the first valid pass, the cursor position is set to the middle of the trace width
            // before the handles are placed around it.
            if (!isInitialised)
            {
                cursorLines.SetCursorPosition(Context.Border.TraceArea.Width / 2, 0);
                Initialise();
            }
            // The pixel values are cast to int, so fractional positions are truncated.
            centralHandleGraphicsPoint = GetGraphicsPointFromGradientCursorPoint(centralHandleGradientCursorPoint);
            endHandle1GraphicsPoint = GetGraphicsPointFromGradientCursorPoint(endHandle1GradientCursorPoint);
            endHandle2GraphicsPoint = GetGraphicsPointFromGradientCursorPoint(endHandle2GradientCursorPoint);
            // The hit rectangles are added again on every update. GraphicsContext.UpdateGraphics
            // resets the pool's insert index at the start of its pass.
            CreateHandles();
            return RenderType.BothRenderers;
        }

        private double ApplyZoomSettings(double yValue)
        {
            // Maps a fraction of the visible height into stored Y space. The conversion below
            // gives pixel y = (Y - ZoomOffset) / ZoomSize * height + top, so 0.5 always lands
            // mid-trace. With ZoomOffset 0.2 and ZoomSize 0.5, it is stored as 0.45.
            return Context.ZoomOffset + yValue * Context.ZoomSize;
        }

        private double CalculateGradient(GradientCursorPoint right, GradientCursorPoint left)
        {
            long xDifference = right.X - left.X;
            // This is left minus right, so the result is positive when the right end has the
            // smaller Y, which maps to a smaller pixel y.
            var yDifference = left.Y - right.Y;
            double timeDifferenceFraction = (double) xDifference / GetXAxisNanoLength();
            // The slope is expressed as the change in Y per full axis length. A Y difference of
            // 0.5 over half the axis gives 1.0.
            return yDifference / timeDifferenceFraction;
        }

        private GraphicsRectangle CreateHandle(GraphicsPoint point)
        {
            // These are intentionally offset from the center of the handles, with furthest right/bottom extending one pixel more
            // than extends left/top, to match the spacing used by DevExpress controls.
            var x = point.X - 4;
            var y = point.Y - 4;
            // A 9 by 8 rectangle starting 4 px left of and above the centre. These values equal
            // ParameterHandleSizeForMouseWidth and ParameterHandleSizeForMouseHeight.
            var size = new GraphicsSize(9, 8);
            return new GraphicsRectangle(new GraphicsPoint(x, y), size);
        }

        private void CreateHandles()
        {
            GraphicsRectangle center = CreateHandle(centralHandleGraphicsPoint);
            // Each rectangle is tagged with its handle type, so a hit can be routed to Move
            // (Middle) or SwingAndResize (End1 or End2).
            Context.InteractionItemPool.AddItemToPool(center, true, true, InteractionItemType.ItemType.GradientCursorHandle,
                InteractionItemType.GradientCursorType.Middle);
            GraphicsRectangle end1 = CreateHandle(endHandle1GraphicsPoint);
            Context.InteractionItemPool.AddItemToPool(end1, true, true, InteractionItemType.ItemType.GradientCursorHandle,
                InteractionItemType.GradientCursorType.End1);
            GraphicsRectangle end2 = CreateHandle(endHandle2GraphicsPoint);
            Context.InteractionItemPool.AddItemToPool(end2, true, true, InteractionItemType.ItemType.GradientCursorHandle,
                InteractionItemType.GradientCursorType.End2);
        }

        private void DrawHandle(IGraphics graphics, GraphicsPoint point)
        {
            var x = point.X;
            var y = point.Y;
            // We are offsetting to match DevExpress' drawing protocols.  See mouse coordinate creation above.  The lower right corners get the extra pixel.
            graphics.FillEllipse(x - 4, y - 4, x + 4, y + 4, Context.ForegroundColor);
        }

        private void DrawHandles(IGraphics graphics)
        {
            DrawHandle(graphics, centralHandleGraphicsPoint);
            DrawHandle(graphics, endHandle1GraphicsPoint);
            DrawHandle(graphics, endHandle2GraphicsPoint);
        }

        private GradientCursorPoint GetGradientCursorPointFromGraphicsPoint(GraphicsPoint graphicsPoint)
        {
            double areaHeight = Context.Border.TraceArea.Height / Context.ZoomSize;
            double yZoomOffset = Context.ZoomOffset * areaHeight;
            long x = Context.XAxisStartNanoValue + GetPixelInterval() * graphicsPoint.X;
            // This is the inverse of the forward conversion: it removes the trace top, adds back
            // the zoom offset, and divides by the zoom-scaled height.
            var y = (graphicsPoint.Y + yZoomOffset - Context.Border.TraceArea.Top) / areaHeight;
            return new GradientCursorPoint(x, y);
        }

        private GraphicsPoint GetGraphicsPointFromGradientCursorPoint(GradientCursorPoint gradientCursorPoint)
        {
            double areaHeight = Context.Border.TraceArea.Height / Context.ZoomSize;
            double yZoomOffset = Context.ZoomOffset * areaHeight;
            // The pixel X is computed by long division by the pixel interval, so any remainder
            // within a pixel is dropped.
            long x = (gradientCursorPoint.X - Context.XAxisStartNanoValue) / GetPixelInterval();
            var y = gradientCursorPoint.Y * areaHeight - yZoomOffset + Context.Border.TraceArea.Top;
            return new GraphicsPoint((int) x, (int) y);
        }

        private long GetPixelInterval()
        {
            GraphicsRectangle traceArea = Context.Border.TraceArea;
            var axisLength = GetXAxisNanoLength();
            // Integer division: a 1,000,000 ns axis over 3 px gives 333,333 ns per pixel, so round
            // trips between axis and pixel values can drift slightly.
            return axisLength / traceArea.Width;
        }

        private long GetXAxisNanoLength()
        {
            return (Context.XAxisEndNanoValue - Context.XAxisStartNanoValue);
        }

        private void RecalculateGradient()
        {
            double gradient = 0;
            // The end with the larger X is always passed as the right end, so the X difference is
            // positive. If both ends share the same X, the gradient stays 0.
            if (endHandle1GradientCursorPoint.X > endHandle2GradientCursorPoint.X)
                gradient = CalculateGradient(endHandle1GradientCursorPoint, endHandle2GradientCursorPoint);
            else if (endHandle1GradientCursorPoint.X < endHandle2GradientCursorPoint.X)
                gradient = CalculateGradient(endHandle2GradientCursorPoint, endHandle1GradientCursorPoint);
            var gradientCursorChangedEventArgs = new GradientCursorChangedEventArgs(gradient, Context.XAxisStartNanoValue,
                Context.XAxisEndNanoValue);
            GradientChanged?.Invoke(this, gradientCursorChangedEventArgs);
        }

        private bool ShouldRender()
        {
            return (Context.IsDisplayAreaValid && cursorLines.Mode == CursorMode.Gradient);
        }
    }
}
