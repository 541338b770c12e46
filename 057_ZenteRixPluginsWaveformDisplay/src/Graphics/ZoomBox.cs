/*
 * Tracks and draws the zoom selection over the trace area. Callers set a start point, then update
 * the current point as the mouse moves, and each setter and ResetZoomBox requests an interactive
 * redraw. A current point with a greater Y than the start turns the selection into a box.
 * Otherwise it is a full-height span of the selected X range. Drawing happens only while the mouse
 * mode is Zooming.
 */
using System;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Graphics.Api;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class ZoomBox : WaveformGraphicsItemBase, IZoomBox
    {
        #region  Private fields

        private GraphicsPoint mouseZoomBoxCurrent;
        private GraphicsPoint mouseZoomBoxStart;
        /// <summary>
        /// True only while the clamped current point has a greater Y than the start. It is
        /// recomputed on every SetMouseZoomBoxCurrent and is not cleared by ResetZoomBox.
        /// </summary>
        private bool usingZoomBox;

        #endregion

        #region Constructors

        public ZoomBox(ILogger logger, IWaveformScene scene, IGraphicsContext context)
        : base(logger, scene, context)
        {
        }

        #endregion

        #region Public and Internal methods and properties

        public GraphicsRectangle ZoomExtents
        {
            get
            {
                // In span mode both Y values are zero, so only the X range carries meaning. Start
                // and current are passed in that order without sorting.
                return (usingZoomBox ? new GraphicsRectangle(mouseZoomBoxStart.X, mouseZoomBoxStart.Y, mouseZoomBoxCurrent.X, mouseZoomBoxCurrent.Y)
                                     : new GraphicsRectangle(mouseZoomBoxStart.X, 0, mouseZoomBoxCurrent.X, 0));
            }
        }

        public void ResetZoomBox()
        {
            mouseZoomBoxStart = GraphicsPoint.Origin;
            mouseZoomBoxCurrent = GraphicsPoint.Origin;
            RedrawInteractiveGraphics();
        }

        public void SetMouseZoomBoxCurrent(GraphicsPoint currentPoint)
        {
            // Only the current point is clamped to the trace area; the start point is stored as
            // given.
            var point = Context.Border.TraceArea.Clamp(currentPoint);
            usingZoomBox = mouseZoomBoxStart.Y < point.Y;
            mouseZoomBoxCurrent = point;
            RedrawInteractiveGraphics();
        }

        public void SetMouseZoomBoxStart(GraphicsPoint startPoint)
        {
            mouseZoomBoxStart = startPoint;
            RedrawInteractiveGraphics();
        }

        #endregion

        #region Protected methods

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (Context.MouseInteractionMode != MouseInteraction.Zooming)
            {
                return;
            }
            var borderExtents = Context.Border;
            int traceLeft = borderExtents.TraceArea.Left;
            int traceRight = borderExtents.TraceArea.Right;
            int traceTop = borderExtents.TraceArea.Top;
            int traceWidth = borderExtents.TraceArea.Width;
            int traceHeight = borderExtents.TraceArea.Height;
            int boxWidth = Math.Abs(mouseZoomBoxCurrent.X - mouseZoomBoxStart.X);
            int boxHeight = traceHeight;
            // Example: start X 300 and current X 120 give leftSide 120, rightSide 300 and boxWidth
            // 180, so dragging leftwards draws the same box.
            int leftSide = (mouseZoomBoxCurrent.X < mouseZoomBoxStart.X ? mouseZoomBoxCurrent.X : mouseZoomBoxStart.X);
            int rightSide = (mouseZoomBoxCurrent.X > mouseZoomBoxStart.X ? mouseZoomBoxCurrent.X : mouseZoomBoxStart.X);

            //horizontal shade on left of box
            if (leftSide > traceLeft)
            {
                graphics.Fill(new GraphicsRectangle(new GraphicsPoint(traceLeft, traceTop), new GraphicsSize(leftSide - traceLeft, boxHeight)), GraphicsConstants.ShadingColour);
            }

            //horizontal shade on right of box
            if (rightSide < traceRight)
            {
                // Example: traceLeft 50, traceWidth 800 and rightSide 300 shade a strip 550 wide.
                graphics.Fill(new GraphicsRectangle(new GraphicsPoint(rightSide, traceTop), new GraphicsSize(traceLeft + traceWidth - rightSide, boxHeight)), GraphicsConstants.ShadingColour);
            }

            //vertical shade above and below box, if we are using a zoom-box.
            if (usingZoomBox)
            {
                int boxHeight2 = Math.Abs(mouseZoomBoxCurrent.Y - mouseZoomBoxStart.Y);

                // Shading above and below is inset by one on each side to sit inside the outline.
                // At width 2 or less nothing would remain, so it is skipped.
                if (boxWidth > 2)
                {
                    //vertical shade above the box
                    int topShadeHeight = mouseZoomBoxStart.Y - traceTop;
                    graphics.Fill(new GraphicsRectangle(new GraphicsPoint(leftSide + 1, traceTop), new GraphicsSize(boxWidth - 2, topShadeHeight)), GraphicsConstants.ShadingColour);

                    //vertical shade below the box
                    int bottomShadeHeight = Math.Abs(traceHeight - topShadeHeight - boxHeight2);
                    // Example: trace top 10, height 400, start Y 110 and box height 150 give a top
                    // shade of 100 and a bottom shade of 150, starting at current Y 260.
                    graphics.Fill(new GraphicsRectangle(new GraphicsPoint(leftSide + 1, mouseZoomBoxCurrent.Y), new GraphicsSize(boxWidth - 2, bottomShadeHeight)), GraphicsConstants.ShadingColour);
                }

                graphics.Draw(new GraphicsRectangle(new GraphicsPoint(leftSide, mouseZoomBoxStart.Y), new GraphicsSize(boxWidth, boxHeight2)), AtlasColors.DodgerBlue);
            }

            //full-height outline if we are not using a zoom box.
            else
            {
                graphics.Draw(new GraphicsRectangle(new GraphicsPoint(leftSide, traceTop), new GraphicsSize(boxWidth, boxHeight)), AtlasColors.DodgerBlue);
            }
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            return RenderType.None;
        }

        #endregion
    }
}
