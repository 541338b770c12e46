/*
 * Declares one cache of event priority flags, one entry per box, built from raw session events.
 * The raw data and the boxes each keep a last-updated index. StartNanoValue anchors the boxes, and
 * BuildBoxes takes the box interval in nano units. Initialize and Reset set up and clear the
 * cache.
 */
using System.Collections.Generic;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    internal interface IEventBoxingCache
    {
        EventPriorityFlags[] BoxedData { get; }
        int BoxedEventCount { get; }
        int LastUpdatedIndex { get; set; }
        IReadOnlyList<SessionEventItem> RawData { get; }
        int RawDataLastUpdatedIndex { get; set; }
        int RawEventCount { get; }
        long StartNanoValue { get; set; }

        void BuildBoxes(ICompositeSessionController session, bool inGenericXAxisMode, IReadOnlyList<SessionEventItem> newRawSessionEventData, long intervalNanoValue);

        List<EventTooltipData> GetEventsForEventMarkerBlob(ICompositeSessionController session, bool inGenericXAxisMode, long markerAxisNanoValue, long eventBoxingIntervalNanoValue);

        /// <summary>
        /// The ref arguments let the method replace the caller's array and change its event count
        /// and start offset in place.
        /// </summary>
        void GetEventsMarkerBlobsForDisplay(long startNanoValue, long xAxisNanoInterval, long eventBoxingIntervalNanoValue, ref EventPriorityFlags[] boxedEventData, ref int eventCount, ref int eventStartOffset);

        void Initialize(long startTime);

        void Reset();

        /// <summary>
        /// Takes one flag per priority level for a single box index and returns a bool.
        /// </summary>
        bool UpdateEventBox(int boxIndex, bool haveHighPriority, bool haveMediumPriority, bool haveLowPriority, bool haveDebugPriority);
    }
}
