/*
 * Draws a centered "Zoom N" label in the plot's bottom margin, where N is the number of zooms on
 * the undo stack. The constructor subscribes to the zoom controller so each zoom change requests a
 * redraw, and disposal unsubscribes. OnUpdate decides whether the label shows and where it goes.
 * OnDrawInteractiveGraphics only paints what OnUpdate stored.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using ZenteRix.Api;
using Action = System.Action;
using ZenteRix.Graphics.Api.Extensions;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    internal class ScatterplotZoomLevelIndicator : ScatterplotGraphicsItemBase, IZoomLevelIndicator
    {
        public ScatterplotZoomLevelIndicator(
            ILogger logger,
            IScatterplotScene scene,
            IDisplayBorder border,
            IZoomController zoomController,
            IZoomHistoryManager zoomHistoryManager)
            : base(logger, scene)
        {
            this.border = border;
            this.zoomController = zoomController;
            this.zoomHistoryManager = zoomHistoryManager;
            zoomController.ZoomChanged += OnZoomChanged;
        }

        #region IGraphicsItem
        protected override void OnDisposeManagedResources()
        {
            zoomController.ZoomChanged -= OnZoomChanged;
        }

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (!Enabled || !drawZoomLevel)
            {
                return;
            }

            graphics.Draw(zoomLevelText, zoomLevelTextPosition, Scene.Font, AtlasColors.White);
        }

        protected override void OnInitialize()
        {
            // Reserves a bottom margin one font height tall for the label.
            border.RegisterMarginGraphicsItem(this, 1, Position.Bottom, Scene.Font.PixelHeight);
        }

        protected override void OnReset(IGraphicsConversions conversions)
        {
            // Resizes the margin to the current font height.
            UpdateBorderWithMargin();
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
            {
                return RenderType.None;
            }

            int prevDepth = zoomHistoryManager.UndoStackDepth;
            // True only when a label was showing and the undo stack is now empty.
            bool oldvalue = (drawZoomLevel) && (prevDepth == 0);
            drawZoomLevel = zoomHistoryManager.UndoStackDepth > 0;

            // At this point drawZoomLevel has just become false, so the label is cleared and is no
            // longer drawn.
            if(oldvalue)
            {
                zoomLevelText = string.Empty;
            }
            else if (drawZoomLevel)
            {
                zoomLevelText = string.Format("Zoom {0}", zoomHistoryManager.UndoStackDepth);
                graphics.MeasureText(zoomLevelText, Scene.Font, out int textWidth, out int fontHeight);

                // Midpoint of the border in data units; for example, Left 0 and Right 1 give 0.5.
                // Converting it to pixels and subtracting half the text width centers the label.
                double x = (border.Left + border.Right) / 2;
                int halfTextWidth = textWidth / 2;
                // Y is fixed at 0. halfTextWidth uses integer division, so a text width of 41
                // gives 20.
                zoomLevelTextPosition = new GraphicsPoint(conversions.DataToPixelX((float)x) - halfTextWidth, 0);
            }

            // Returned whenever the indicator is enabled, including when the label was just
            // cleared.
            return RenderType.RenderInteractiveGraphics;
        }
        #endregion // IGraphicsItem

        private void OnZoomChanged(object sender, EventArgs eventArgs)
        {
            RefreshGraphics();
        }

        private void UpdateBorderWithMargin()
        {
            border.UpdateMarginGraphicsItemSize(this, Position.Bottom, Scene.Font.PixelHeight);
        }

        private readonly IDisplayBorder border;
        private readonly IZoomController zoomController;
        private readonly IZoomHistoryManager zoomHistoryManager;
        private bool drawZoomLevel = false;
        private string zoomLevelText;
        private GraphicsPoint zoomLevelTextPosition;
    }
}
