/*
 * Builds and paints a row of small filled event squares in the second bottom border cell. Squares
 * come from the timebase's boxed event groups and from a separate set of overlay-lap groups.
 * OnUpdate rebuilds the list by walking each pixel column of the trace area, and registers every
 * square in the interaction item pool with a time value. OnDrawGraphics only fills what OnUpdate
 * stored. OnUpdateBorder sizes the cell from ShowEvents and ShowDateMarker.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using System.Collections.Generic;
using ILogger = ZenteRix.Api.Core.Diagnostics.ILogger;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Events : WaveformGraphicsItemBase, IEvents
    {
        /// <summary>
        /// Squares persist between updates and are refilled on every draw until the next rebuild.
        /// </summary>
        private readonly IList<ColoredEntity<GraphicsRectangle>> events =
            new List<ColoredEntity<GraphicsRectangle>>();

        public Events(ILogger logger, IWaveformScene renderTarget, IGraphicsContext context)
            : base(logger, renderTarget, context)
        {
        }

        public bool IsInDragOffsetMode { get; set; }
        public bool ShowDateMarker { get; set; }
        public bool ShowEvents { get; set; }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            foreach (var item in events)
            {
                graphics.Fill(item);
            }
        }

        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            // Returning before the Clear keeps the previous squares and skips the pool
            // registration, while still asking for a redraw.
            if (IsInDragOffsetMode)
            {
                return RenderType.RequireInvalidate;
            }

            events.Clear();

            // A missing context or timebase leaves no squares, since the list is already cleared.
            if (Context?.TimebaseData == null)
            {
                return RenderType.None;
            }

            // Work is skipped only when both the main count and the overlay count are zero or
            // less.
            if ((Context.TimebaseData.BoxedEventsCount <= 0) && (Context.TimebaseData.OverlayLapBoxedEventsCount <= 0))
            {
                return RenderType.None;
            }

            IBorderExtents extents = Context.Border;

            int traceLeft = extents.TraceArea.Left;
            int traceRight = extents.TraceArea.Right;
            // Bottom position 1 is the cell OnUpdateBorder reserves. Square tops sit 5 pixels
            // above its vertical middle, and each square is 8 pixels tall.
            var eventsCell = extents.GetCell(BorderSide.Bottom, 1);
            int topY = eventsCell.Extents.VerticalSide.Middle - 5;

            // Each square's reported value is the running start value plus five per-pixel
            // intervals. With a start of 1000 and an interval of 200, a square in the first column
            // reports 2000.
            long xAxisTimePerSample = Context.TimebaseData.XAxisNanoInterval * 5;

            double xAxisDifferenceBetweenPixels = Context.TimebaseData.XAxisNanoInterval;
            double xAxisEventBoxStartValue = Context.TimebaseData.XAxisStartNanoValue;
            int xAxisEventDataIndex = 0;
            // The first main group sits at trace left plus BoxedEventsStartOffset, and each later
            // group is 10 pixels further on. Overlay groups start at that column plus their own
            // offset.
            int xAxisPositionIndex = traceLeft + Context.TimebaseData.BoxedEventsStartOffset;

            double overlayLapEventBoxStartValue = Context.TimebaseData.OverlayLapBoxedEventsStartNanoValue;
            int overlayLapEventDataIndex = 0;
            int overlayLapPositionIndex = xAxisPositionIndex + Context.TimebaseData.OverlayLapBoxedEventsStartOffset;

            // Here right is the current pixel column, stepping from the trace area's left edge up
            // to, but not including, its right edge.
            for (int right = traceLeft; right < traceRight; right++)
            {
                EventProcessingStates xAxisProcessState = CheckForNewEventGroup(right, xAxisPositionIndex, xAxisEventDataIndex, Context.TimebaseData.BoxedEventsCount,
                    Context.TimebaseData.BoxedEvents);
                // Overlay groups are checked only in columns where no main group starts, and only
                // when DrawLeftToRight is set.
                if (xAxisProcessState == EventProcessingStates.Ignore)
                {
                    if (Context.DrawLeftToRight)
                    {
                        EventProcessingStates lapProcessState = CheckForNewEventGroup(right, overlayLapPositionIndex, overlayLapEventDataIndex,
                            Context.TimebaseData.OverlayLapBoxedEventsCount, Context.TimebaseData.OverlayLapBoxedEvents);
                        if (lapProcessState != EventProcessingStates.Ignore)
                        {
                            if (lapProcessState == EventProcessingStates.Add)
                            {
                                AddEvent(right, topY, Context.TimebaseData.OverlayLapBoxedEvents[overlayLapEventDataIndex].ToAtlasColor(),
                                    overlayLapEventBoxStartValue + xAxisTimePerSample);
                            }

                            // Skip and Add both advance to the next group, so groups holding
                            // Nothing still keep the 10-pixel spacing.
                            overlayLapEventDataIndex++;
                            overlayLapPositionIndex += 10;
                        }
                    }
                }
                else
                {
                    if (xAxisProcessState == EventProcessingStates.Add)
                    {
                        AddEvent(right, topY, Context.TimebaseData.BoxedEvents[xAxisEventDataIndex].ToAtlasColor(),
                            xAxisEventBoxStartValue + xAxisTimePerSample);
                    }

                    // Each main group also moves the overlay index on by one and resets the
                    // overlay column to the next main group's column.
                    xAxisEventDataIndex++;
                    xAxisPositionIndex += 10;
                    overlayLapEventDataIndex++;
                    overlayLapPositionIndex = xAxisPositionIndex;
                }

                // Both running values grow by one interval per column, so a square's value follows
                // the column it lands in.
                xAxisEventBoxStartValue += xAxisDifferenceBetweenPixels;
                overlayLapEventBoxStartValue += xAxisDifferenceBetweenPixels;
            }

            return RenderType.RequireInvalidate;
        }

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            int height = Context.Font.PixelHeight + 2;
            // Events take 36 pixels in print and 12 on screen, and the date marker adds the font
            // height plus 2. A 14-pixel font on screen with both shown gives 12 + 16 = 28. With
            // both hidden, the cell is still registered at size 0.
            int doublePlus = Context.IsInPrintMode ? 36 : 12;
            int verticalForEvents = ShowEvents ? doublePlus : 0;
            border.RegisterCell(BorderSide.Bottom, 1, verticalForEvents + (ShowDateMarker ? height : 0));
        }

        private void AddEvent(int x, int y, ZenteRix.Api.Core.AtlasColor eventColor, double axisValueAtStartOfBox)
        {
            // Squares are 8 by 8 pixels with their top-left corner at the given column and y.
            var r = new GraphicsRectangle(x, y, x + 8, y + 8);
            events.Add(new ColoredEntity<GraphicsRectangle>(r, eventColor));
            // Each square is also added to the interaction item pool as an EventMarker carrying
            // the box value, using the same rectangle that is drawn.
            Context.InteractionItemPool.AddItemToPool(r, true, true, InteractionItemType.ItemType.EventMarker, axisValueAtStartOfBox);
        }

        private static EventProcessingStates CheckForNewEventGroup(int pixelIndex, int eventNextPixelStartIndex,
            int eventBoxIndex, int eventDataCount, IReadOnlyList<EventPriorityFlags> boxedEventData)
        {
            // Exhausted or empty data returns Ignore, so once every group is used the loop just
            // walks the remaining columns.
            if ((eventDataCount <= 0) || (eventBoxIndex < 0) || (eventBoxIndex >= eventDataCount))
            {
                return EventProcessingStates.Ignore;
            }

            // A group is handled only in exactly its start column. Any other column leaves the
            // index and column unchanged.
            if (pixelIndex != eventNextPixelStartIndex)
            {
                return EventProcessingStates.Ignore;
            }

            if (boxedEventData[eventBoxIndex] == EventPriorityFlags.Nothing)
            {
                // A group flagged Nothing is consumed without drawing a square.
                return EventProcessingStates.Skip;
            }

            return EventProcessingStates.Add;
        }
    }
}
