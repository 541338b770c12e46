using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Events.EventPriorities;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    /// <summary>
    /// Container providing the main viewpoint of the viewport parameter data request.
    /// This being oversampled or undersampled to provide an accurate representation of the Generic or Time Xaxis
    /// This is a constant model for the current viewport UI. Depending on the number of columns we have displayed we construct a simple boxed array
    /// to contain our latest snapshot of data so we can move it across the UI, it being responsible for creating our drawings
    /// </summary>
    internal interface IDisplayedAxisAndParameterData : IDisposable
    {
        /// <summary>
        /// Flags for each box, one box per column; only BoxedEventsCount entries starting at
        /// BoxedEventsStartOffset are valid.
        /// </summary>
        EventPriorityFlags[] BoxedEvents { get; }
        int BoxedEventsCount { get; }
        /// <summary>
        /// Index of the last box written, so later updates carry on from there.
        /// </summary>
        int BoxedEventsLastItemIndex { get; set; }
        int BoxedEventsStartOffset { get; }
        IReadOnlyList<IParameterBoxedDataForDisplay> BoxedParameterData { get; }
        /// <summary>
        /// Drawing should use this data only while DataIsValid is true.
        /// </summary>
        bool DataIsValid { get; set; }
        double LastRetrievalTimeMs { get; set; }
        double LastUpdateTimeMs { get; set; }
        /// <summary>
        /// Overlay lap events are boxed apart from the main events and have their own count and
        /// offset.
        /// </summary>
        EventPriorityFlags[] OverlayLapBoxedEvents { get; }
        int OverlayLapBoxedEventsCount { get; }
        long OverlayLapBoxedEventsStartNanoValue { get; set; }
        int OverlayLapBoxedEventsStartOffset { get; }
        long XAxisEndNanoValue { get; set; }

        /// <summary>
        /// This will keep track of the amount of moves we need to make when moving the boxed data.
        /// We reset this every time a new request is made with data receieved
        /// When we request data and each moveto we update the interval to track the amount of moves done.
        /// </summary>
        int XAxisMovedByIntervalCount { get; set; }

        /// <summary>
        /// Width of one column in nano units; the end value equals start plus column count times
        /// this interval.
        /// </summary>
        long XAxisNanoInterval { get; set; }
        long XAxisStartNanoValue { get; set; }

        /// <summary>
        /// Sets the size the parameter arrays can grow to.
        /// </summary>
        void SetMaximumParameterArrayCount(int value);

        void UpdateBoxedEvents(EventPriorityFlags[] boxedEvents, int eventCount, int eventOffset);
        /// <summary>
        /// Sets the overlay lap event boxes.
        /// </summary>
        void UpdateOverlapLapBoxedEvents(EventPriorityFlags[] boxedEvents, int eventCount, int eventOffset);
    }
}
