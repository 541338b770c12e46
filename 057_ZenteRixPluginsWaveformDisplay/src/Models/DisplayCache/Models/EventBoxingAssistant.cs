/*
 * Coordinates two EventBoxingCache instances: one for the displayed window and one for the overlay
 * lap used in left-to-right displays. Both share a single box width derived from the pixel
 * interval. Initialize must run first: it resets both caches, pins their starting boundaries and
 * sets the box width. Until then BuildBoxedEventData builds nothing, because the width is still
 * zero. The display path pulls boxed priorities out of each cache and hands them to the display
 * data through its update methods. Tooltip lookups gather raw events near a marker from the main
 * cache, and from the overlay cache only in left-to-right mode.
 */
using System.Collections.Generic;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    internal sealed class EventBoxingAssistant : IEventBoxingAssistant
    {
        internal const int EventMarkerGroupingSampleWidth = 10;

        /// <summary>
        /// This is the box index limit used by EventBoxingCache; boxes at or beyond this index are
        /// not written and their events are left out.
        /// </summary>
        internal const int EventMarkerMaximumNumberBeforeExclusion = 100000;

        private readonly ITimebaseValidator timebaseValidator;

        public EventBoxingCache CachedEventData { get; }

        public EventBoxingCache CachedOverlayLapEventData { get; }

        public long EventBoxingIntervalNanoValue { get; private set; }

        public EventBoxingAssistant(ILogger logger, IGenericXAxisAssistant genericXAxisAssistant, ITimebaseValidator timebaseValidator)
        {
            this.timebaseValidator = timebaseValidator;

            CachedEventData = new EventBoxingCache(logger, genericXAxisAssistant);
            CachedOverlayLapEventData = new EventBoxingCache(logger, genericXAxisAssistant);
        }

        public void BuildBoxedEventData(
            ICompositeSessionController session,
            bool inGenericXAxisMode,
            IReadOnlyList<SessionEventItem> newRawSessionEventData,
            bool isOverlayLapEventData)
        {
            var eventBoxingCache = isOverlayLapEventData ? CachedOverlayLapEventData : CachedEventData;

            eventBoxingCache.BuildBoxes(session, inGenericXAxisMode, newRawSessionEventData, EventBoxingIntervalNanoValue);
        }

        public List<EventTooltipData> GetEventsForEventMarkerBlob(
            ICompositeSessionController session,
            bool inGenericXAxisMode,
            long markerAxisNanoValue,
            bool isLeftToRight)
        {
            var eventTooltipDatas = new List<EventTooltipData>();

            // A cache with no raw events contributes nothing, so the result is an empty list when
            // both caches are empty.
            if (CachedEventData?.RawEventCount > 0)
            {
                eventTooltipDatas.AddRange(
                    CachedEventData.GetEventsForEventMarkerBlob(session, inGenericXAxisMode, markerAxisNanoValue, EventBoxingIntervalNanoValue));
            }

            // Populate tooltip for left to right display (emanating from right hand edge)
            if (isLeftToRight)
            {
                if (CachedOverlayLapEventData?.RawEventCount > 0)
                {
                    eventTooltipDatas.AddRange(
                        CachedOverlayLapEventData.GetEventsForEventMarkerBlob(session, inGenericXAxisMode, markerAxisNanoValue, EventBoxingIntervalNanoValue));
                }
            }

            return eventTooltipDatas;
        }

        public void Initialize(long displayedXAxisStartNanoValue, long leftToRightRequestDataStartTime, long xAxisIntervalNanoValue)
        {
            // The main cache's grid starts at the displayed window start and the overlay cache's
            // at the left-to-right request start. With an x-axis interval of 1,000,000 ns per
            // pixel, each box then spans 10,000,000 ns.
            CachedEventData.Initialize(displayedXAxisStartNanoValue);
            CachedOverlayLapEventData.Initialize(leftToRightRequestDataStartTime);

            // An event marker line is 10 pixels wide
            EventBoxingIntervalNanoValue = EventMarkerGroupingSampleWidth * xAxisIntervalNanoValue;
        }

        public void GetEventsMarkerBlobsForDisplay(IDisplayedAxisAndParameterData boxedTimebaseData, bool isLeftToRight, bool retrieveAndDisplayEventData)
        {
            GetEventsMarkerBlobsForDisplayInternal(
                boxedTimebaseData, CachedEventData, boxedTimebaseData.XAxisStartNanoValue, boxedTimebaseData.UpdateBoxedEvents, retrieveAndDisplayEventData);

            // Populate events for left to right display (emanating from right hand edge)
            if (isLeftToRight)
            {
                // The overlay start time is read from the timebase validator's current
                // left-to-right request at call time, not kept from Initialize.
                GetEventsMarkerBlobsForDisplayInternal(
                    boxedTimebaseData,
                    CachedOverlayLapEventData,
                    timebaseValidator.LeftToRightRequestData.StartTime,
                    boxedTimebaseData.UpdateOverlapLapBoxedEvents,
                    retrieveAndDisplayEventData);
            }
        }

        private void GetEventsMarkerBlobsForDisplayInternal(
            IDisplayedAxisAndParameterData boxedTimebaseData,
            IEventBoxingCache cachedEventData,
            long startTime,
            System.Action<EventPriorityFlags[], int, int> boxedEventsUpdater,
            bool retrieveAndDisplayEventData)
        {
            // When event display is off or the cache has no boxes, the updater receives an empty
            // array with zero count and offset, which clears any events shown before. Because the
            // array starts empty, the cache allocates a new one whenever it has boxes to copy.
            var boxedEventsCount = 0;
            var boxedEventStartOffset = 0;
            var boxedEvents = System.Array.Empty<EventPriorityFlags>();

            if (retrieveAndDisplayEventData)
            {
                cachedEventData.GetEventsMarkerBlobsForDisplay(startTime, boxedTimebaseData.XAxisNanoInterval, EventBoxingIntervalNanoValue, ref boxedEvents, ref boxedEventsCount, ref boxedEventStartOffset);
            }

            boxedEventsUpdater(boxedEvents, boxedEventsCount, boxedEventStartOffset);
        }
    }
}
