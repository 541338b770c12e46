/*
 * Turns a time-ordered list of session events into fixed-width time boxes, each holding the
 * highest event priority that fell inside it. It serves those boxes and the raw events back to the
 * display under a reader-writer lock. BuildBoxes replaces the raw data and rewrites boxes from
 * index 0, aligning box boundaries to a grid that keeps the phase of the start value set by
 * Initialize. GetEventsMarkerBlobsForDisplay copies the boxes that start at or after the window
 * start and counts the pixels before the first of them. GetEventsForEventMarkerBlob rescans the
 * raw events near a marker to build tooltip data. Public methods take the lock and delegate to
 * private Internal methods, which assume it is held.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.EventPriorities;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    // We maintain two lock-protected states:
    // - The raw, unboxed event data (within the RawData property, which is a reference that's replaced (never updated) by BuildBoxes)
    //   with the number of raw data events being RawDataLastUpdatedIndex
    //
    // - The boxed data within the boxedData array. Valid items start at index 0 and end at LastUpdatedIndex.
    //
    // The lock must be held for all state access. A Read/Write lock allows multiple concurrent reads,
    // while building and resetting write exclusively.

    internal sealed class EventBoxingCache : IEventBoxingCache
    {
        private readonly IGenericXAxisAssistant genericXAxisAssistant;

        private readonly ILogger logger;

        /// <summary>
        /// ReaderWriterLockSlim does not allow recursion by default, so the Internal methods must
        /// not call the public locking ones.
        /// </summary>
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Holds box priorities by box index; the number of valid boxes is LastUpdatedIndex + 1,
        /// not the array length.
        /// </summary>
        private EventPriorityFlags[] boxedData = new EventPriorityFlags[DisplayCacheConstants.CacheItemInitialArraySize];

        public EventBoxingCache(ILogger logger, IGenericXAxisAssistant genericXAxisAssistant)
        {
            this.logger = logger;
            this.genericXAxisAssistant = genericXAxisAssistant;
        }

        public EventPriorityFlags[] BoxedData => boxedData;

        /// <summary>
        /// Returns the capacity of boxedData, not the number of boxes written; it serves as the
        /// copy-out size and the grow threshold.
        /// </summary>
        public int BoxedEventCount => boxedData?.Length ?? 0;

        /// <summary>
        /// A value of -1 after a reset means no boxes; otherwise it is the index of the last box
        /// written.
        /// </summary>
        public int LastUpdatedIndex { get; set; }

        public IReadOnlyList<SessionEventItem> RawData { get; private set; } = new List<SessionEventItem>();

        /// <summary>
        /// Holds the raw event count after a build and -1 after a reset, so tooltip scans over it
        /// run zero times when the cache is empty.
        /// </summary>
        public int RawDataLastUpdatedIndex { get; set; }

        public int RawEventCount => RawData?.Count ?? 0;

        /// <summary>
        /// This is the left boundary of box 0. BuildBoxes moves it only in whole box widths, so it
        /// stays on the grid that Initialize started.
        /// </summary>
        public long StartNanoValue { get; set; }

        public void BuildBoxes(
            ICompositeSessionController session,
            bool inGenericXAxisMode,
            IReadOnlyList<SessionEventItem> newRawSessionEventData,
            long intervalNanoValue)
        {
            cacheLock.EnterWriteLock();
            try
            {
                BuildBoxesInternal(session, inGenericXAxisMode, newRawSessionEventData, intervalNanoValue);
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }

        public List<EventTooltipData> GetEventsForEventMarkerBlob(ICompositeSessionController session, bool inGenericXAxisMode, long markerAxisNanoValue, long eventBoxingIntervalNanoValue)
        {
            cacheLock.EnterReadLock();
            try
            {
                return GetEventsForEventMarkerBlobInternal(session, inGenericXAxisMode, markerAxisNanoValue, eventBoxingIntervalNanoValue);
            }
            finally
            {
                cacheLock.ExitReadLock();
            }
        }

        public void GetEventsMarkerBlobsForDisplay(long startNanoValue, long xAxisNanoInterval, long eventBoxingIntervalNanoValue,
            ref EventPriorityFlags[] boxedEventData, ref int eventCount, ref int eventStartOffset)
        {
            cacheLock.EnterReadLock();
            try
            {
                GetEventsMarkerBlobsForDisplayInternal(startNanoValue, xAxisNanoInterval, eventBoxingIntervalNanoValue, ref boxedEventData, ref eventCount, ref eventStartOffset);
            }
            finally
            {
                cacheLock.ExitReadLock();
            }
        }

        public void Initialize(long startTime)
        {
            cacheLock.EnterWriteLock();
            try
            {
                // Discards raw data and boxes before the grid moves, so no box is left measured
                // from the old start value.
                ResetInternal();

                // Set the left boundary of the event blocks to the time to start displaying
                // the first event block. This will prevent us from always starting the first block
                // at the very start of the session.
                StartNanoValue = startTime;
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }

        public void Reset()
        {
            cacheLock.EnterWriteLock();
            try
            {
                ResetInternal();
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }

        public bool UpdateEventBox(int boxIndex, bool haveHighPriority, bool haveMediumPriority, bool haveLowPriority, bool haveDebugPriority)
        {
            cacheLock.EnterWriteLock();
            try
            {
                return UpdateEventBoxInternal(boxIndex, haveHighPriority, haveMediumPriority, haveLowPriority, haveDebugPriority);
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }

        private void BuildBoxesInternal(
            ICompositeSessionController session,
            bool inGenericXAxisMode,
            IReadOnlyList<SessionEventItem> newRawSessionEventData,
            long intervalNanoValue)
        {
            var rawDataCount = newRawSessionEventData?.Count ?? 0;

            // No events, or a null first event whose timestamp is needed for alignment, clears
            // both the boxes and the raw data.
            if (rawDataCount == 0 || newRawSessionEventData?[0] == null)
            {
                ResetInternal();
                return;
            }

            // A non-positive width leaves all existing state unchanged, including the old raw
            // data. This is the case before EventBoxingAssistant.Initialize has set a width.
            if (intervalNanoValue <= 0)
            {
                return;
            }

            RawData = newRawSessionEventData!;

            // Always start box regions at 0th position
            var currentIndex = 0;

            var haveHighPriority = false;
            var haveMediumPriority = false;
            var haveLowPriority = false;
            var haveMarkerPriority = false;
            var haveDebugPriority = false;

            var isInNormalXAxisMode = !inGenericXAxisMode;

            // Raw data must be in ascending time order, because boxes only move forward and
            // tooltip scans stop at the first event past their window.
            RawDataLastUpdatedIndex = rawDataCount;

            //
            // Pin all boxes to the interval grid around the timestamp of the first event.
            // This will allow properly maintaining the box regions even when we need to rebuild our window.
            //

            var timestamp = RawData[0].TimeStamp;

            // In generic x-axis mode, timestamps are converted to absolute axis positions first.
            // The same conversion is applied to every event below, so boxes and events share one
            // axis.
            if (!isInNormalXAxisMode)
            {
                timestamp = genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(
                    session,
                    RawData[0].TimeStamp);
            }

            // Example with width 30: start 100 and first event 45 steps down to 70 then 40, giving
            // box 0 as [40, 70). Start 100 and first event 175 steps up to 130, 160 and 190, then
            // back to 160, giving box 0 as [160, 190).
            if (timestamp < StartNanoValue)
            {
                do
                {
                    StartNanoValue -= intervalNanoValue;
                }
                while (timestamp < StartNanoValue);
            }
            else
            {
                while (timestamp > StartNanoValue)
                {
                    StartNanoValue += intervalNanoValue;
                }

                StartNanoValue -= intervalNanoValue;
            }

            // The box being filled always spans [endNanoValue - width, endNanoValue), and
            // currentIndex is its index.
            var endNanoValue = StartNanoValue + intervalNanoValue;

            for (var i = 0; i < rawDataCount; i++)
            {
                // A null event is skipped even when it is the last one. In that case the
                // end-of-data flush below is skipped too, and the check after the loop writes the
                // open box instead.
                if (RawData[i] == null)
                {
                    continue;
                }

                var rawNanoValue = RawData[i].TimeStamp;
                var rawNanoValueAbsCorrected = rawNanoValue;

                if (!isInNormalXAxisMode)
                {
                    rawNanoValueAbsCorrected = genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(
                        session,
                        rawNanoValue);
                }

                // Fill in missing (too small) boxes until box hit
                while (rawNanoValueAbsCorrected >= endNanoValue)
                {
                    // Each pass writes the open box, moves on one width and clears the flags, so
                    // gaps produce boxes with no priority. For example, with box 0 as [160, 190),
                    // an event at 235 writes boxes 0 and 1 and then lands in box 2, [220, 250).
                    if (!UpdateEventBoxInternal(currentIndex, haveHighPriority, haveMediumPriority, haveLowPriority, haveDebugPriority))
                    {
                        logger.Error($"Waveform Display: Raw Event excluded due to Index, index={currentIndex} eventBoxingEndNanoValueForBox={endNanoValue} eventBoxingIntervalNanoValue={intervalNanoValue} eventBoxingStartNanoValue={StartNanoValue}");
                        // Once the index reaches the box limit, the write fails and this event is
                        // logged and left out. Every later event then fails the same way, because
                        // none can fall below the stuck box end.
                        break; // exceeded region (maximum size) for limit exceeded (not end of data)
                    }

                    // True means the box just passed has been written, so there is nothing open to
                    // flush.
                    haveMarkerPriority = true;
                    currentIndex++;

                    endNanoValue += intervalNanoValue;
                    haveHighPriority = haveMediumPriority = haveLowPriority = haveDebugPriority = false;
                }

                if (rawNanoValueAbsCorrected < endNanoValue)
                {
                    // After a High event is seen, later events in the same box are not examined,
                    // since High takes precedence in UpdateEventBoxInternal anyway.
                    if (!haveHighPriority) // There were no high priority events
                    {
                        switch (RawData[i].Priority)
                        {
                            // Marker (silent) events never colour a box.
                            case EventPriority.Silent:
                                break;
                            case EventPriority.High:
                                haveHighPriority = true;
                                break;
                            case EventPriority.Medium:
                                haveMediumPriority = true;
                                break;
                            case EventPriority.Low:
                                haveLowPriority = true;
                                break;
                            case EventPriority.Debug:
                                haveDebugPriority = true;
                                break;
                            default:
                                break;
                        }
                    }

                    haveMarkerPriority = false; // Box is not complete
                }

                // If we are at the end of the data, flush the boxed state
                if (i == rawDataCount - 1)
                {
                    // Writes the box holding the last event. Boxes left over from an earlier,
                    // longer build stay in the array but lie beyond LastUpdatedIndex.
                    UpdateEventBoxInternal(currentIndex, haveHighPriority, haveMediumPriority, haveLowPriority, haveDebugPriority);
                    haveMarkerPriority = true;
                }
            }

            if (!haveMarkerPriority)
            {
                UpdateEventBoxInternal(currentIndex, haveHighPriority, haveMediumPriority, haveLowPriority, haveDebugPriority);
            }
        }

        private List<EventTooltipData> GetEventsForEventMarkerBlobInternal(
            ICompositeSessionController session,
            bool inGenericXAxisMode,
            long markerAxisNanoValue,
            long eventBoxingIntervalNanoValue)
        {
            // The window is the marker position plus or minus half a box width, inclusive at both
            // ends. With marker 1,000 and width 200, events from 900 to 1,100 are returned.
            var firstSample = markerAxisNanoValue - eventBoxingIntervalNanoValue / 2;
            var lastSample = markerAxisNanoValue + eventBoxingIntervalNanoValue / 2;
            var eventTooltipDatas = new List<EventTooltipData>();

            for (var index = 0; index < RawDataLastUpdatedIndex; index++)
            {
                if (RawData[index] == null)
                {
                    continue;
                }

                var rawNanoValue = RawData[index].TimeStamp;
                var rawNanoValueAbsCorrected = rawNanoValue;

                if (inGenericXAxisMode)
                {
                    rawNanoValueAbsCorrected = genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(
                        session,
                        rawNanoValue);
                }

                if (rawNanoValueAbsCorrected < firstSample)
                {
                    continue;
                }

                // Because events are in ascending order, the scan stops at the first one past the
                // window.
                if (rawNanoValueAbsCorrected > lastSample)
                {
                    break;
                }

                // The tooltip formats the raw event timestamp, not the converted axis value used
                // for the window test.
                var tooltipData = new EventTooltipData(
                    RawData[index].Priority,
                    RawData[index].DisplayId,
                    RawData[index].TimeStamp.ToTimeString(session.SessionEpochDate, 3),
                    RawData[index].DisplayText,
                    RawData[index].DisplayGroup,
                    RawData[index].Status);

                eventTooltipDatas.Add(tooltipData);
            }

            return eventTooltipDatas;
        }

        private void GetEventsMarkerBlobsForDisplayInternal(long xAxisStartNanoValue, long xAxisNanoInterval, long eventBoxingIntervalNanoValue,
            ref EventPriorityFlags[] boxedEventData, ref int eventCount, ref int eventStartOffset)
        {
            // When nothing has been boxed, the caller's array, count and offset are left exactly
            // as they were.
            if (boxedData == null || LastUpdatedIndex < 0) // No boxed events (ie LastUpdatedIndex == -1)
            {
                return;
            }

            // The caller's array grows to the full capacity of boxedData so that any tail of boxes
            // fits. Array.Resize on the ref replaces the caller's reference with a new array.
            if (boxedEventData.Length < BoxedEventCount)
            {
                Array.Resize(ref boxedEventData, BoxedEventCount);
            }

            long firstBoxedEventTimestamp = 0;
            var boxedEventFound = false;

            for (var i = 0; i <= LastUpdatedIndex; i++)
            {
                // Box starts are recomputed from StartNanoValue. The first box starting at or
                // after the window start begins the copied run, which ends at LastUpdatedIndex.
                // Example: start 1,000, width 100, window start 1,250 and last index 5 skip boxes
                // at 1,000 to 1,200 and copy boxes 3 to 5, a count of 3.
                var timestamp = StartNanoValue + i * eventBoxingIntervalNanoValue;

                if (timestamp < xAxisStartNanoValue)
                {
                    continue;
                }

                firstBoxedEventTimestamp = timestamp;
                boxedEventFound = true;

                eventCount = LastUpdatedIndex - i + 1;
                Array.Copy(BoxedData, i, boxedEventData, 0, eventCount);
                break;
            }

            // Blank region between data start time & first event marker
            // Emulate rendering of boxes by stepping through ns range at xAxis interval (pixel width) incrementing offset
            var currentNanoValue = xAxisStartNanoValue;

            // The offset is added to the caller's value and counts whole pixel intervals from the
            // window start up to the first copied box. In the example above, a pixel interval of
            // 10 steps through 1,250 to 1,290 for an offset of 5. With no box found, or a window
            // start of zero or less, the offset and count stay unchanged.
            if (boxedEventFound && currentNanoValue > 0)
            {
                while (currentNanoValue < firstBoxedEventTimestamp)
                {
                    eventStartOffset += 1;
                    currentNanoValue += xAxisNanoInterval;
                }
            }
        }

        private void ResetInternal()
        {
            // Restores the initial capacity, which shrinks an array grown by earlier builds, and
            // writes None to every slot. The loop moves LastUpdatedIndex as it goes, which is why
            // it is set to -1 afterwards.
            Array.Resize(ref boxedData, DisplayCacheConstants.CacheItemInitialArraySize);

            for (var i = 0; i < BoxedEventCount; i++)
            {
                UpdateEventBoxInternal(i, false, false, false, false);
            }

            RawData = new List<SessionEventItem>();
            RawDataLastUpdatedIndex = -1;
            LastUpdatedIndex = -1;
        }

        /// <summary>
        /// Updates an event box - grow if needed, update state
        /// </summary>
        /// <returns>true if successful, false if limit exceeded</returns>
        private bool UpdateEventBoxInternal(int boxIndex, bool haveHighPriority, bool haveMediumPriority, bool haveLowPriority, bool haveDebugPriority)
        {
            // Boxes from index 100,000 on are refused rather than grown into.
            if (boxIndex >= EventBoxingAssistant.EventMarkerMaximumNumberBeforeExclusion)
            {
                return false;
            }

            var currentArrayLength = BoxedEventCount;

            // Growth is a single step of 500, so callers must write indexes at most 499 past the
            // current capacity. BuildBoxes meets this by writing them one at a time in order.
            if (boxIndex >= currentArrayLength)
            {
                currentArrayLength += DisplayCacheConstants.CacheItemArrayGrowSize;
                Array.Resize<EventPriorityFlags>(ref boxedData, currentArrayLength);
            }

            // Only the highest flag is kept, in the order High, Medium, Low, Debug. A box with
            // none of them, such as one holding only Silent events, becomes None.
            if (haveHighPriority)
            {
                BoxedData[boxIndex] = EventPriorityFlags.High;
            }
            else if (haveMediumPriority)
            {
                BoxedData[boxIndex] = EventPriorityFlags.Medium;
            }
            else if (haveLowPriority)
            {
                BoxedData[boxIndex] = EventPriorityFlags.Low;
            }
            else if (haveDebugPriority)
            {
                BoxedData[boxIndex] = EventPriorityFlags.Debug;
            }
            else
            {
                BoxedData[boxIndex] = EventPriorityFlags.None;
            }

            // LastUpdatedIndex follows the most recent write, even when it is lower than before.
            LastUpdatedIndex = boxIndex;
            return true;
        }
    }
}
