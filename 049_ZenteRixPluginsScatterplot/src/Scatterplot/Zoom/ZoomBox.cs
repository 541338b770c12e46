/*
 * Tracks and draws the rubber-band rectangle of a zoom drag. StartZoomBox, UpdateZoomBoxPosition
 * and EndZoomBox take it through start, drag and finish, clamping each point to the display
 * border. Start and End stay in data coordinates for callers such as ScatterplotZoomBoxController
 * to read after the drag. OnUpdate converts them to a pixel rectangle, which
 * OnDrawInteractiveGraphics outlines while a drag is active.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using System;
using System.Linq;
using ZenteRix.Graphics.Api.Extensions;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public class ZoomBox : ScatterplotGraphicsItemBase, IZoomBox
    {
        public ZoomBox(
            ILogger logger,
            IScatterplotScene scene,
            IDisplayBorder border) : base(logger, scene)
        {
            this.border = border;
        }

        public PointF End { get; private set; }
        public PointF Start { get; private set; }

        #region IZoomBox
        public void EndZoomBox()
        {
            // Ending twice, or ending without a start, does nothing.
            if (!isInZoom)
            {
                return;
            }

            isInZoom = false;
            RefreshGraphics();
        }

        public void StartZoomBox(PointF position)
        {
            Start = ClampToBorder(position);
            // The box starts with zero size at the clamped point.
            End = Start;
            isInZoom = true;
            RefreshGraphics();
        }

        public void UpdateZoomBoxPosition(PointF position)
        {
            // Moves before StartZoomBox or after EndZoomBox are ignored.
            if (!isInZoom)
            {
                return;
            }

            End = ClampToBorder(position);
            RefreshGraphics();
        }
        #endregion // IZoomBox

        #region IGraphicsItem
        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (!Enabled || !isInZoom)
            {
                return;
            }
            // Draws the rectangle computed by the last OnUpdate.
            graphics.Draw(zoomRectangle, AtlasColors.White);
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
            {
                return RenderType.None;
            }

            if (isInZoom)
            {
                int startX = conversions.DataToPixelX(Start.X);
                int startY = conversions.DataToPixelY(Start.Y);
                int endX = conversions.DataToPixelX(End.X);
                int endY = conversions.DataToPixelY(End.Y);
                // Using the minimum corner plus an absolute size keeps the rectangle valid for any
                // drag direction. For example, start pixel 80 and end pixel 30 give left 30 and
                // width 50.
                zoomRectangle = new GraphicsRectangle(
                    new GraphicsPoint(Math.Min(startX, endX), Math.Min(startY, endY)),
                    new GraphicsSize(Math.Abs(endX - startX), Math.Abs(endY - startY)));
            }

            return RenderType.RenderInteractiveGraphics;
        }
        #endregion // IGraphicsItem

        /// <summary>
        /// Keeps X within Left..Right and Y within Bottom..Top. For example, with Left 0, an X of
        /// -5 becomes 0 while an in-range Y is kept.
        /// </summary>
        private PointF ClampToBorder(PointF position)
        {
            float newXPosition = position.X;
            float newYPosition = position.Y;

            if (newXPosition < border.Left)
            {
                newXPosition = border.Left;
            }
            else if (newXPosition > border.Right)
            {
                newXPosition = border.Right;
            }

            // Bottom is treated as the lower Y bound and Top as the upper one.
            if (newYPosition < border.Bottom)
            {
                newYPosition = border.Bottom;
            }
            else if (newYPosition > border.Top)
            {
                newYPosition = border.Top;
            }

            return new PointF(newXPosition, newYPosition);
        }

        private readonly IDisplayBorder border;
        private bool isInZoom = false;
        private GraphicsRectangle zoomRectangle;
    }
}
