/*
 * Draws two horizontal lines across the trace area, one along its top edge and one along its
 * bottom edge. The color comes from the context's foreground color. Nothing is drawn down the left
 * or right side. OnUpdate always requests invalidation, so the lines follow any change in the
 * border layout.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Plugins.Controls.Helpers;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Border : WaveformGraphicsItemBase, IBorder
    {
        public Border(ILogger logger, IWaveformScene renderTarget, IGraphicsContext context)
            : base(logger, renderTarget, context)
        {
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            // Positions come from the border extents computed for the current layout, so the lines
            // move when border cells change size.
            IBorderExtents extents = Context.Border;

            int traceLeft = extents.TraceArea.Left;
            int traceRight = extents.TraceArea.Right;
            int traceTop = extents.TraceArea.Top;
            int traceBottom = extents.TraceArea.Bottom;

            var fg = Context.ForegroundColor;
            // Uses the foreground's R, G and B with 56 as the first component, instead of the
            // plain foreground color.
            var visInterestColor = new AtlasColor(56, fg.R, fg.G, fg.B);
            graphics.Draw(traceLeft, traceTop, traceRight, traceTop, visInterestColor);
            graphics.Draw(traceLeft, traceBottom, traceRight, traceBottom, visInterestColor);
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            return RenderType.RequireInvalidate;
        }
    }
}
