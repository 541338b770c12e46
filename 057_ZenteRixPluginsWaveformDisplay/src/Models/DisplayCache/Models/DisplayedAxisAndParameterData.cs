/*
 * Holds one display's per-refresh state: the x-axis window and pixel interval, a list of
 * per-parameter boxed data sized to the number of displayed parameters, and two event-priority
 * arrays (main and overlay lap) with their valid counts and pixel start offsets. The event arrays
 * start at the initial cache size of 2000. UpdateBoxedEvents and UpdateOverlapLapBoxedEvents then
 * replace them wholesale rather than copying into them. After Dispose the parameter list is gone
 * and SetMaximumParameterArrayCount does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Events.EventPriorities;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    internal sealed class DisplayedAxisAndParameterData : IDisplayedAxisAndParameterData, IDisposable
    {
        public DisplayedAxisAndParameterData()
        {
            // 2000 is an initial capacity so only occurring once before value is grown.
            // Arrays will be grown in 500 item increments up to a maximum value, which equates to 21.

            boxedParameterData = new List<IParameterBoxedDataForDisplay>();

            BoxedEvents = new EventPriorityFlags[DisplayCacheConstants.CacheItemInitialArraySize];
            OverlayLapBoxedEvents = new EventPriorityFlags[DisplayCacheConstants.CacheItemInitialArraySize];
        }

        public EventPriorityFlags[] BoxedEvents { get; private set; }

        public int BoxedEventsCount { get; private set; }

        public int BoxedEventsLastItemIndex { get; set; }

        public int BoxedEventsStartOffset { get; private set; }

        public IReadOnlyList<IParameterBoxedDataForDisplay> BoxedParameterData => boxedParameterData;

        public bool DataIsValid { get; set; }

        public double LastRetrievalTimeMs { get; set; }

        public double LastUpdateTimeMs { get; set; }

        public EventPriorityFlags[] OverlayLapBoxedEvents { get; private set; }

        public int OverlayLapBoxedEventsCount { get; private set; }

        public long OverlayLapBoxedEventsStartNanoValue { get; set; }

        public int OverlayLapBoxedEventsStartOffset { get; private set; }

        public long XAxisEndNanoValue { get; set; }

        public int XAxisMovedByIntervalCount { get; set; }

        public long XAxisNanoInterval { get; set; }

        public long XAxisStartNanoValue { get; set; }

        private List<IParameterBoxedDataForDisplay> boxedParameterData;

        public void SetMaximumParameterArrayCount(int value)
        {

            // BoxedParameterData is null only after Dispose has run.
            if (BoxedParameterData == null)
            {
                return;
            }

            if (BoxedParameterData.Count < value)
            {
                while (BoxedParameterData.Count < value)
                {
                    boxedParameterData.Add(new ParameterBoxedDataForDisplay());
                }
            }
            else if (BoxedParameterData.Count > value)
            {
                // Surplus items are taken from the front and cleared first, so the entries at the
                // end survive. For example, shrinking from 3 to 1 removes index 0 and then the new
                // index 0, keeping the original third item.
                while (BoxedParameterData.Count > value)
                {
                    BoxedParameterData[0].Clear();
                    boxedParameterData.RemoveAt(0);
                }
            }
        }

        public void UpdateBoxedEvents(EventPriorityFlags[] boxedEvents, int eventCount, int eventOffset)
        {
            // The caller's array reference is stored as given and a null becomes an empty array.
            // Readers must therefore go by BoxedEventsCount and BoxedEventsStartOffset, not by the
            // array length.
            BoxedEvents = boxedEvents ?? Array.Empty<EventPriorityFlags>();
            BoxedEventsCount = eventCount;
            BoxedEventsStartOffset = eventOffset;
        }

        public void UpdateOverlapLapBoxedEvents(EventPriorityFlags[] boxedEvents, int eventCount, int eventOffset)
        {
            OverlayLapBoxedEvents = boxedEvents ?? Array.Empty<EventPriorityFlags>();
            OverlayLapBoxedEventsCount = eventCount;
            OverlayLapBoxedEventsStartOffset = eventOffset;
        }

        public void Dispose()
        {
            boxedParameterData = null;
        }
    }
}
