/*
 * Draws the cursor over the trace area on the interactive layer, either as a vertical line or as a
 * cross hair. SetCursorPosition stores the point and requests an interactive redraw. The draw then
 * reads Mode and Position at that moment. The None and Gradient modes draw nothing here. OnUpdate
 * asks for no render, so only position changes trigger redraws of this item.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class CursorLines : WaveformGraphicsItemBase, ICursorLines
    {
        public CursorLines(ILogger logger, IWaveformScene scene, IGraphicsContext context) : base(logger, scene, context)
        {
        }

        public CursorMode Mode { get; set; }
        public GraphicsPoint Position { get; private set; }

        public void SetCursorPosition(int x, int y)
        {
            Position = new GraphicsPoint(x, y);
            RedrawInteractiveGraphics();
        }

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            // Mode is read once, so every check below sees the same value.
            var cursorMode = Mode;
            if ((cursorMode == CursorMode.None) || (cursorMode == CursorMode.Gradient))
            {
                return;
            }

            IBorderExtents extents = Context.Border;

            int traceLeft = extents.TraceArea.Left;
            int traceRight = extents.TraceArea.Right;
            int traceTop = extents.TraceArea.Top;
            int traceBottom = extents.TraceArea.Bottom;

            // The Value and CrossHair modes both get the vertical line, but only when X lies
            // within the trace area, edges included.
            if (((cursorMode == CursorMode.Value) || (cursorMode == CursorMode.CrossHair)) &&
                (Position.X >= traceLeft) && (Position.X <= traceRight))
            {
                graphics.Draw(Position.X, traceTop, Position.X, traceBottom, Context.ForegroundColor);
            }

            // Only CrossHair adds the horizontal line, and only when Y lies between the trace top
            // and bottom inclusive.
            if ((cursorMode == CursorMode.CrossHair) && (Position.Y >= traceTop) && (Position.Y <= traceBottom))
            {
                graphics.Draw(traceLeft, Position.Y, traceRight, Position.Y, Context.ForegroundColor);
            }
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            return RenderType.None;
        }
    }
}
