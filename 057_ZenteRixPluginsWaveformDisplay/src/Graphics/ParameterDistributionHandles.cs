/*
 * Builds, draws and registers for mouse interaction the small sizing handles that mark the
 * combined distribution band of the selected traces. UpdateExtents widens a running minimum and
 * maximum percentage and marks the range valid, and Reset empties it again. Update turns that
 * range into three handle rectangles (top, middle, bottom) at the left edge of the trace area and
 * three at the right edge. It adds each rectangle to the shared interaction pool and to the list
 * that Draw fills. Draw paints only what the last Update built, so Update has to run after the
 * extents are gathered and before Draw.
 */
using System.Collections.Generic;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class ParameterDistributionHandles : IParameterDistributionHandles
    {
        private readonly IList<GraphicsRectangle> handlesToDraw;
        private readonly InteractionItemPool interactionItemPool;
        /// <summary>
        /// The extents start inverted so that the first UpdateExtents call replaces both values;
        /// until that call IsValid stays false and Update builds no handles.
        /// </summary>
        private double maxPercent = double.MinValue;
        private double minPercent = double.MaxValue;

        public ParameterDistributionHandles( InteractionItemPool interactionItemPool )
        {
            this.interactionItemPool = interactionItemPool;
            this.handlesToDraw = new List<GraphicsRectangle>();
        }

        public bool IsValid { get; private set;  }

        public void Draw(IGraphics graphics, AtlasColor color)
        {
            foreach (var handle in this.handlesToDraw)
            {
                graphics.Fill(color, handle);
            }
        }

        /// <summary>
        /// Rectangles built by the previous Update stay in handlesToDraw until the next Update
        /// clears them, so a Draw between Reset and Update still paints the old handles.
        /// </summary>
        public void Reset()
        {
            this.IsValid = false;
            this.minPercent = double.MaxValue;
            this.maxPercent = double.MinValue;
        }

        public void Update(IBorderExtents border)
        {
            int ht = border.TraceArea.Height;

            // The list is cleared before the guard, so an invalid range or a trace area 6 pixels
            // high or less leaves nothing to draw and adds nothing to the interaction pool.
            this.handlesToDraw.Clear();
            if ( !this.IsValid || ht <= 6 )
            {
                return;
            }

            int latestTop = border.TraceArea.Top;
            int latestBottom = border.TraceArea.Bottom;

            // Percentages count up from the bottom of the trace area. Example: Top 100, height
            // 200, maxPercent 75 gives 100 + 200 - 150 = 150; minPercent 25 gives 100 + 200 * 0.75
            // = 250, and the middle handle lands at 150 + 50 = 200.
            int topHandleLocation = (int)( latestTop + ht - ( ht * ( this.maxPercent / 100 ) ) );
            int bottomHandleLocation = (int)( latestTop + ( ht * ( ( 100 - this.minPercent ) / 100 ) ) );
            // The middle is worked out before the clamping below, so it stays centred on the
            // unclamped band.
            int midHandleLocation = topHandleLocation + ( ( bottomHandleLocation - topHandleLocation ) / 2 );

            // When the band reaches an edge, the location is pulled 3 pixels inside it; because
            // each rectangle starts 3 pixels above its location, the top handle then sits flush
            // with the top of the trace area.
            if ( topHandleLocation <= latestTop )
            {
                topHandleLocation = latestTop + 3;
            }

            if ( bottomHandleLocation >= latestBottom )
            {
                bottomHandleLocation = latestBottom - 3;
            }

            GraphicsSize handleSize = new GraphicsSize(9, 8);
            int startingHandlePosition = border.TraceArea.Left;
            IList<GraphicsRectangle> leftHandleExtents = ParameterDistributionHandles.BuildHandles(handleSize, startingHandlePosition, topHandleLocation, midHandleLocation, bottomHandleLocation);
            this.AddToInteractivePool(leftHandleExtents);
            this.handlesToDraw.AddRange(leftHandleExtents);

            // The right-hand set starts 9 pixels in from Right, which equals the handle width, so
            // those handles end at the right edge.
            startingHandlePosition = border.TraceArea.Right - 9;
            IList<GraphicsRectangle> rightHandleExtents = ParameterDistributionHandles.BuildHandles(handleSize, startingHandlePosition, topHandleLocation, midHandleLocation, bottomHandleLocation);
            this.AddToInteractivePool(rightHandleExtents);
            this.handlesToDraw.AddRange(rightHandleExtents);
        }

        public void UpdateExtents(double distributionMin, double distributionMax)
        {
            if (distributionMin < this.minPercent)
            {
                this.minPercent = distributionMin;
            }

            if (distributionMax > this.maxPercent)
            {
                this.maxPercent = distributionMax;
            }

            this.IsValid = true;
        }

        private void AddToInteractivePool(IList<GraphicsRectangle> handleExtents)
        {
            // The rectangles must arrive in top, middle, bottom order, as BuildHandles returns
            // them, so that each one gets its matching sizing handle type.
            this.interactionItemPool.AddItemToPool(handleExtents[0], false, true, InteractionItemType.ItemType.ParameterSizingHandle, InteractionItemType.SizingHandleType.Top);
            this.interactionItemPool.AddItemToPool(handleExtents[1], false, true, InteractionItemType.ItemType.ParameterSizingHandle, InteractionItemType.SizingHandleType.Middle);
            this.interactionItemPool.AddItemToPool(handleExtents[2], false, true, InteractionItemType.ItemType.ParameterSizingHandle, InteractionItemType.SizingHandleType.Bottom);
        }

        private static IList<GraphicsRectangle> BuildHandles(GraphicsSize handleSize, int startPosition, int topHandleLocation, int midHandleLocation, int bottomHandleLocation)
        {
            // Each 8-pixel-high rectangle starts 3 pixels above its location, so the handle sits
            // roughly centred on it.
            var leftTop = new GraphicsRectangle(new GraphicsPoint(startPosition, topHandleLocation - 3), handleSize);
            var leftMid = new GraphicsRectangle(new GraphicsPoint(startPosition, midHandleLocation - 3), handleSize);
            var leftBot = new GraphicsRectangle(new GraphicsPoint(startPosition, bottomHandleLocation - 3), handleSize);
            return new List<GraphicsRectangle>()
                       {
                           leftTop,
                           leftMid,
                           leftBot,
                       };
        }
    }
}
