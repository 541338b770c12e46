/*
 * Shows a one-line readout in the plot's bottom margin with the axis values under the mouse
 * pointer (Ptr) and at the cursor's hover point (Csr). Mouse enter and leave switch the item on
 * and off. Mouse moves and the cursor's HoverDataPointChanged event update the two values through
 * the axis renderer, and OnUpdate rebuilds the text and its position for
 * OnDrawInteractiveGraphics. The margin slot is registered in OnInitialize at the font's pixel
 * height and resized when the font changes or the item is reset.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using PointF = ZenteRix.Plugins.Scatterplot.Data.PointF;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Cursors
{
    internal class ScatterplotCursorValue : ScatterplotGraphicsItemBase, IScatterplotCursorValue
    {
        private readonly IScatterplotAxisRenderer axisRenderer;
        private readonly IDisplayBorder border;
        private readonly IScatterplotCursor cursor;
        private ScatterplotDataPointValue hoverDataPoint;

        private ScatterplotDataPointValue mouseDataPoint;
        private string text;
        private AtlasColor textColor;
        private GraphicsPoint textPosition;

        public ScatterplotCursorValue(ILogger logger, IScatterplotScene scene, IScatterplotCursor cursor,
            IScatterplotAxisRenderer axisRenderer, IDisplayBorder border) : base(logger, scene)
        {
            this.cursor = cursor;
            this.axisRenderer = axisRenderer;
            this.border = border;
            textColor = AtlasColors.White;
        }

        public void OnMouseEnter()
        {
            Enabled = true;
        }

        public void OnMouseLeave()
        {
            Enabled = false;
        }

        public void OnMouseMove(PointF position)
        {
            // The position is converted to axis values at once; the text itself is built later, in
            // OnUpdate.
            mouseDataPoint = axisRenderer.PointToScatterplotDataPointValue(position);
            RefreshGraphics();
        }

        #region Event Handlers

        private void HandleBorderUpdated(object sender, System.EventArgs eventArgs)
        {
            RefreshGraphics();
        }

        private void HandleCursorHoverDataPointChanged(object sender, ScatterplotDataPoint scatterplotDataPoint)
        {
            // A null hover point clears the readout, since OnUpdate needs both values.
            hoverDataPoint = scatterplotDataPoint != null
                ? axisRenderer.PointToScatterplotDataPointValue((PointF)scatterplotDataPoint)
                : null;
            RefreshGraphics();
        }

        private void HandleFontChanged(object sender, FontSizeChangedEventArgs eventArgs)
        {
            // The bottom margin tracks the font height so the line of text fits.
            border.UpdateMarginGraphicsItemSize(this, Position.Bottom, Scene.Font.PixelHeight);
            RefreshGraphics();
        }

        #endregion

        #region Overrides

        protected override void OnDisposeManagedResources()
        {
            Scene.FontChanged -= HandleFontChanged;
            border.Updated -= HandleBorderUpdated;
            cursor.HoverDataPointChanged -= HandleCursorHoverDataPointChanged;
        }

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (!Enabled || string.IsNullOrEmpty(text))
                return;

            graphics.Draw(text, textPosition, Scene.Font, textColor, Scene.Background.DrawingColor);
        }

        protected override void OnInitialize()
        {
            border.RegisterMarginGraphicsItem(this, 1, Position.Bottom,
                Scene.Font.PixelHeight);
            Scene.FontChanged += HandleFontChanged;
            border.Updated += HandleBorderUpdated;
            cursor.HoverDataPointChanged += HandleCursorHoverDataPointChanged;
        }

        protected override void OnReset(IGraphicsConversions conversions)
        {
            border.UpdateMarginGraphicsItemSize(this, Position.Bottom, Scene.Font.PixelHeight);
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
                return RenderType.None;

            var hoverPoint = hoverDataPoint;
            var mousePoint = mouseDataPoint;

            // The text stays empty until both the pointer value and a hover value are known, and
            // the draw step then skips it.
            if (mousePoint == null || hoverPoint == null)
            {
                text = string.Empty;

                return RenderType.RenderInteractiveGraphics;
            }

            text = $"Ptr ({mousePoint.XValue}, {mousePoint.YValue})  Csr ({hoverPoint.XValue}, {hoverPoint.YValue})";

            // Right-aligns the text at the border: its pixel width is turned into data units and
            // subtracted from border.Right, and the result is converted back to a pixel x.
            graphics.MeasureText(text, Scene.Font, out var width, out _);
            var worldWidth = conversions.PixelToDataWidth(width);

            textPosition = new GraphicsPoint(conversions.DataToPixelX(border.Right - worldWidth), 0);

            // The text takes the colour of the selected left axis; with none, the last colour
            // (white at first) is kept.
            var xAxis = axisRenderer.GetSelectedAxis(AxisLocation.Left);

            if (xAxis != null)
                textColor = xAxis.TextColor;

            return RenderType.RenderInteractiveGraphics;
        }

        #endregion
    }
}
