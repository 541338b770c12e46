/*
 * Declares a helper that holds two event boxing caches, one for session events and one for
 * overlay-lap events, plus the box interval in nano units. Initialize takes the displayed start,
 * the left-to-right request start and the x-axis interval. BuildBoxedEventData feeds raw events
 * in, and the two query methods read display blobs and tooltips for a marker.
 */
using System.Collections.Generic;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    internal interface IEventBoxingAssistant
    {
        EventBoxingCache CachedEventData { get; }
        EventBoxingCache CachedOverlayLapEventData { get; }
        long EventBoxingIntervalNanoValue { get; }

        void BuildBoxedEventData(ICompositeSessionController session, bool inGenericXAxisMode, IReadOnlyList<SessionEventItem> newRawSessionEventData, bool isOverlayLapEventData);

        List<EventTooltipData> GetEventsForEventMarkerBlob(ICompositeSessionController session, bool inGenericXAxisMode, long markerAxisNanoValue, bool isLeftToRight);

        void GetEventsMarkerBlobsForDisplay(IDisplayedAxisAndParameterData boxedTimebaseData, bool isLeftToRight, bool retrieveAndDisplayEventData);

        void Initialize(long displayedXAxisStartNanoValue, long leftToRightRequestDataStartTime, long xAxisIntervalNanoValue);
    }
}
