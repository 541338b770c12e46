/*
 * Keeps per-parameter sample blocks (min, max and status per sample) keyed by parameter instance
 * id, and turns them into per-column display data and cursor values for a waveform view. Data
 * enters through UpdateCacheWithParameterData or the end-of-straight (EOS) update methods, which
 * fill a BoxedParamCache entry. GetTimebaseDataForDisplay then walks the parameter set
 * controllers, finds each parameter's position against the validated timebase, and copies or fits
 * the cached samples into the display's slots before adding event marker blobs. Most entry points
 * hold cacheLock, and removals and full clears requested by callers are only flagged. Those
 * pending removals and clears are applied at the start of the next update or display pass, and
 * each accepted data update flags the time deltas for regeneration.
 */
using System.Diagnostics;
using Autofac;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using SELNEVO.Core;

using BoxedParamCache = ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models.ParameterBoxedDataForCache;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
/// <summary>
/// Shares one paramCache between the data update paths, the display pass, cursor lookups and the
/// TimeDeltaProcessor built in the constructor.
/// </summary>
internal sealed class DisplayCache : IDisplayCache
{
    #region Fields

    /// <summary>
    /// IsGoodData treats a status as usable when it carries any one of these three bits; the other
    /// status bits are ignored for that test.
    /// </summary>
    private const DataStatusType GoodDataMask = DataStatusType.SampleDataValid | DataStatusType.DataCompleteFlag | DataStatusType.NoTimestamps;

    /// <summary>
    /// Guards paramCache, the event boxing assistant, the two scratch buffers and the direction and
    /// gap fields. When both locks are held, this one is always taken first.
    /// </summary>
    private readonly object cacheLock;
    /// <summary>
    /// Guards only the removal queue and its flag, so RemoveParameterFromCache never needs
    /// cacheLock. ProcessParameterRemovalList takes it while already holding cacheLock, which keeps
    /// the same lock order everywhere.
    /// </summary>
    private readonly object cacheRemovalListLock;
    private readonly EventBoxingAssistant eventBoxingAssistant;
    private readonly IEventRetrievalAndVisibility eventRetrievalAndVisibility;
    /// <summary>
    /// Entries are created on demand by GetParameterCacheItem and reused across updates. Their
    /// arrays are only grown, so BoxedArrayLength can exceed ValidDataLength, and only the first
    /// ValidDataLength samples are meaningful.
    /// </summary>
    private readonly Dictionary<Guid, BoxedParamCache> paramCache;
    private readonly IParameterPropertyCache parameterPropertyCache;
    /// <summary>
    /// Duplicates are allowed; removing an id that is already gone from the dictionary has no
    /// effect.
    /// </summary>
    private readonly List<Guid> parametersToRemoveFromCacheQueue;
    /// <summary>
    /// Scratch copy of the raw cached samples for one parameter, shared by every
    /// PopulateDisplayInterpolated call. That sharing is why it is only touched under cacheLock.
    /// </summary>
    private readonly IParameterBoxedDataForDisplay tempBoxedParameterData;
    /// <summary>
    /// Holds the samples after they are fitted onto the display grid. It is grown together with
    /// tempBoxedParameterData, so both always have at least the length checked there.
    /// </summary>
    private readonly IParameterBoxedDataForDisplay tempInterpolatedBoxedParameterData;
    private readonly ITimebaseValidator timebaseValidator;
    /// <summary>
    /// Restarted at the start of each update and display pass. Its elapsed ticks give
    /// lastUpdateTimeInMs and the display's LastRetrievalTimeMs.
    /// </summary>
    private readonly Stopwatch timingStopwatch;
    /// <summary>
    /// Volatile because ClearCache writes it without taking any lock; it is read and reset only
    /// inside ClearCacheIfRequired under cacheLock.
    /// </summary>
    private volatile bool clearCacheRequired;
    /// <summary>
    /// Taken from the last GetTimebaseDataForDisplay call. It changes how full results are trimmed,
    /// whether partial results are accepted, how cursor values are searched and whether offsets are
    /// looked for.
    /// </summary>
    private bool isLeftToRight;
    /// <summary>
    /// Together with lastTimeDiffStart, records the TimeDeltaProcessor settings used for the last
    /// regeneration, so a change to either forces a new one.
    /// </summary>
    private long? lastFromCursorTime;
    private TimeDiffStart lastTimeDiffStart;
    private double lastUpdateTimeInMs;
    /// <summary>
    /// Stored as a double so the division by 100 in the cursor lookup is not integer division; for
    /// example, 5 becomes 0.05 rather than 0.
    /// </summary>
    private double leftToRightGapPercentage;
    private bool parameterRemovalRequired;
    /// <summary>
    /// Set by UpdateCacheWithParameterData as soon as it takes the lock, even if the result is then
    /// rejected. It is cleared after the next time delta regeneration.
    /// </summary>
    private bool updateTDiffRequired;
    #endregion //Fields

    #region Constructor

    /// <summary>
    /// Wires the collaborators; the cache dictionary is created here and handed to the
    /// TimeDeltaProcessor, so both work on the same entries.
    /// </summary>
    public DisplayCache(ILogger logger, IAutoFitHelper autoFitHelper, IGenericXAxisAssistant genericXAxisAssistant, ITimebaseValidator timebaseValidator, IEventRetrievalAndVisibility eventRetrievalAndVisibility, IParameterPropertyCache parameterPropertyCache)
    {
        this.timebaseValidator = timebaseValidator;
        this.eventRetrievalAndVisibility = eventRetrievalAndVisibility;
        this.parameterPropertyCache = parameterPropertyCache;
        tempInterpolatedBoxedParameterData = new ParameterBoxedDataForDisplay();
        // The event boxing assistant keeps its own state, which ReinitializeEventBoxing resets
        // from the timebase validator.
        eventBoxingAssistant = new EventBoxingAssistant(logger, genericXAxisAssistant, timebaseValidator);
        paramCache = new Dictionary<Guid, BoxedParamCache>();
        tempBoxedParameterData = new ParameterBoxedDataForDisplay();
        parametersToRemoveFromCacheQueue = new List<Guid>();
        TimeDeltaProcessor = new TimeDeltaProcessor(paramCache, genericXAxisAssistant, autoFitHelper, 10500);
        cacheRemovalListLock = new object();
        timingStopwatch = new Stopwatch();
        cacheLock = new object();
    }

    #endregion //Constructor

    #region IParameterCachee implementation

    public ITimeDeltaProcessor TimeDeltaProcessor { get; }

    /// <summary>
    /// Builds event blobs under cacheLock so they cannot change while a display pass is reading
    /// them.
    /// </summary>
    public void BuildBoxedEventData(ICompositeSessionController session, bool inGenericXAxisMode, IReadOnlyList<SessionEventItem> rawSessionEventData, bool isOverlayLapEventData)
    {
        lock (cacheLock)
        {
            eventBoxingAssistant.BuildBoxedEventData(session, inGenericXAxisMode, rawSessionEventData, isOverlayLapEventData);
        }
    }

    /// <summary>
    /// Restarts event boxing from the currently validated start value, left-to-right start time and
    /// sample interval. ClearCacheIfRequired calls it while already holding cacheLock; C# locks are
    /// re-entrant on the same thread, so this does not block.
    /// </summary>
    public void ReinitializeEventBoxing()
    {
        lock (cacheLock)
        {
            eventBoxingAssistant.Initialize(timebaseValidator.DisplayedStartNanoValue, timebaseValidator.LeftToRightRequestData.StartTime, timebaseValidator.DisplayedSampleIntervalNanoValue);
        }
    }

    public void ClearCache()
    {
        // call every time the cache should be emptied of unnecessary entries (e.g. Compare session data range changes)
        clearCacheRequired = true;
    }

    /// <summary>
    /// Queues every cached parameter belonging to the session for removal rather than deleting it.
    /// The entries stay readable until the next update or display pass runs
    /// ProcessParameterRemovalList.
    /// </summary>
    public void ClearSessionParameterData(CompositeSessionKey sessionKey)
    {
        lock (cacheLock)
        {
            // The ToList snapshot keeps the loop independent of the dictionary while ids are being
            // queued.
            foreach (var parameterValuesEntry in paramCache.Values.Where(p => p.ParameterCompositeSessionKey == sessionKey).ToList())
            {
                RemoveParameterFromCache(parameterValuesEntry.ParameterInstanceIdentifier);
            }
        }
    }

    /// <summary>
    /// Empties the dictionary at once, unlike ClearCache. It neither resets event boxing nor
    /// touches the removal queue, so queued ids are still processed later, harmlessly.
    /// </summary>
    public void DropCache()
    {
        lock (cacheLock)
        {
            paramCache.Clear();
        }
    }

    /// <summary>
    /// Returns null when there is no container or no primary session. Otherwise it looks up tooltip
    /// data at the marker position using the direction recorded by the last display pass.
    /// </summary>
    public List<EventTooltipData> GetEventsForEventMarkerBlob(ICompositeSessionContainerController compositeSessionContainerController, bool inGenericXAxisMode, long markerAxisNanoValue)
    {
        var primarySession = compositeSessionContainerController?.PrimaryCompositeSession;

        lock (cacheLock)
        {
            if (primarySession != null)
            {
                return eventBoxingAssistant.GetEventsForEventMarkerBlob(primarySession, inGenericXAxisMode, markerAxisNanoValue, isLeftToRight);
            }
        }

        return null;
    }

    /// <summary>
    /// Fills boxedDisplayData for one frame. It first applies pending clears and removals, then
    /// records the drawing direction and gap, regenerates time deltas if needed, writes the axis
    /// range, fills one slot per displayed parameter, and finally adds the event marker blobs.
    /// </summary>
    public void GetTimebaseDataForDisplay(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController session, bool inGenericXAxisMode, bool inOverlayMode, IDisplayedAxisAndParameterData boxedDisplayData, IParameterSetProvider paramSetProvider, int compositeSessionCount, bool leftToRight, int gapPercentage)
    {
        lock (cacheLock)
        {
            // Restarted here so the LastRetrievalTimeMs reported at the end of
            // ProcessParameterControllers covers only this pass.
            timingStopwatch.Restart();
            // Pending clears and removals are applied before any read, so a parameter queued for
            // removal is never drawn again.
            ClearCacheIfRequired();
            ProcessParameterRemovalList();

            // Must be set before ProcessParameterControllers, because GetParamCache reads
            // isLeftToRight to decide whether to search for a box offset.
            isLeftToRight = leftToRight;
            leftToRightGapPercentage = gapPercentage;

            // Time deltas are worked out again when new data came in or the point they are measured
            // from changed since the last display.
            if (updateTDiffRequired || lastTimeDiffStart != TimeDeltaProcessor.Start || lastFromCursorTime != TimeDeltaProcessor.FromCursorPoint)
            {
                TimeDeltaProcessor.GenerateTimeDeltaData(compositeSessionContainerController, session);
                updateTDiffRequired = false;
                // Recording the values used here means the next pass skips regeneration unless new
                // data arrives or the start or cursor point moves.
                lastTimeDiffStart = TimeDeltaProcessor.Start;
                lastFromCursorTime = TimeDeltaProcessor.FromCursorPoint;
            }

            // One box per column of the viewport the timebase was validated for.
            boxedDisplayData.XAxisStartNanoValue = timebaseValidator.DisplayedStartNanoValue;
            boxedDisplayData.XAxisEndNanoValue = timebaseValidator.DisplayedEndNanoValue;
            // The display interval copied here is the grid that FindBoxIndexOffset and
            // PopulateDisplayInterpolated align cached samples against.
            boxedDisplayData.XAxisNanoInterval = timebaseValidator.DisplayedSampleIntervalNanoValue;

            // One slot per parameter of each session shown.
            ProcessParameterControllers(paramSetProvider, paramSetProvider.AvailableParameterControllers.Count, boxedDisplayData, timebaseValidator.DisplayedSampleCount);
            // Events are boxed after the parameters, against the same axis range, using the
            // current visibility flag from eventRetrievalAndVisibility.
            eventBoxingAssistant.GetEventsMarkerBlobsForDisplay(boxedDisplayData, isLeftToRight, eventRetrievalAndVisibility.RetrieveAndDisplayEventData);
        }
    }

    /// <summary>
    /// Finds the value shown at a cursor position. It uses the max array for Max and StatisticsL1
    /// modes and the min array otherwise. When auto-panning it searches backwards from the newest
    /// sample; otherwise it searches forwards from the first cached sample. The result pairs the
    /// status of the nearest sample at or before the cursor with the last good value found.
    /// </summary>
    public ParameterValue GetValueAtXAxisNanoValueForParameter(long cursorAxisNanoValue, Guid parameterInstanceIdentifier, SampleMode sampleMode, bool sessionIsAutoPanning)
    {
        lock (cacheLock)
        {
            // Because && binds tighter than ||, the early return happens either when the id is not
            // cached or when it is both a primary-session and a time delta parameter.
            if (!(paramCache.TryGetValue(parameterInstanceIdentifier, out var paramCacheItem)) || paramCacheItem.IsPrimarySessionParameter && paramCacheItem.IsTimeDeltaParameter)
            {
                return new ParameterValue(DataStatusType.DataAvailableFlag, null);
            }

            var foundGoodSample = false;
            DataStatusType status = DataStatusType.DataAvailableFlag;
            double? foundValue = null;

            Func<int, double> getValue = sampleMode switch
            {
                SampleMode.Max or SampleMode.StatisticsL1 => sampleIndex => paramCacheItem.DataResultScaledMaxs[sampleIndex],
                _ => sampleIndex => paramCacheItem.DataResultScaledMins[sampleIndex],
            };

            // The nanosecond interval set by the update methods; in generic axis mode it was
            // converted from seconds there.
            var dataSampleInterval = paramCacheItem.DataResultSampleIntervalNanoValue;

            if (sessionIsAutoPanning)
            {
                // The assumption in this case is that we're working with a primary session (or backup).
                // Therefore the last data range request was for the last valid data and not a specified range.
                var sampleIndexFromEnd = isLeftToRight ? paramCacheItem.IndexOfLastLeftToRightSample - 1 : paramCacheItem.ValidDataLength - 1;
                // The gap is written into the cached arrays themselves, starting at the leading
                // edge. The int cast truncates: for ValidDataLength 1000 and a gap of 5 percent,
                // gap is 50.
                if (isLeftToRight && leftToRightGapPercentage > 0)
                {
                    AddLeftToRightGap(sampleIndexFromEnd, (int)(paramCacheItem.ValidDataLength * (leftToRightGapPercentage / 100)), paramCacheItem);
                }

                // Processing (leftToRight or not) is the same from this point on.
                //  This search moves backwards from the end.
                if (sampleIndexFromEnd >= 0 && paramCacheItem.DataResultSampleStatus[sampleIndexFromEnd] != DataStatusType.DataAvailableFlag)
                {
                    //  set it to point to the last sample
                    var axisValueInSamples = paramCacheItem.DataResultStartXAxisNanoValue + (dataSampleInterval * (isLeftToRight ? paramCacheItem.IndexOfLastLeftToRightSample : paramCacheItem.ValidDataLength));
                    // axisValueInSamples starts one interval past the sample at
                    // sampleIndexFromEnd, and each step subtracts first, so inside the loop it is
                    // the axis value of sampleIndex. Example: start 1000, interval 10,
                    // ValidDataLength 5 gives 1050, then 1040 for index 4. For a cursor at 1025,
                    // indices 4 and 3 (1040, 1030) are passed over and index 2 (1020) is the first
                    // match.
                    for (var sampleIndex = sampleIndexFromEnd; sampleIndex >= 0; sampleIndex--)
                    {
                        axisValueInSamples -= dataSampleInterval;

                        if (axisValueInSamples <= cursorAxisNanoValue)
                        {
                            // Only the first sample at or before the cursor sets the returned
                            // status. If that sample is not good, the search continues backwards
                            // for a good value, but keeps the earlier status.
                            if (!foundGoodSample)
                            {
                                foundGoodSample = true;
                                status = paramCacheItem.DataResultSampleStatus[sampleIndex];
                            }

                            if (IsGoodData(paramCacheItem.DataResultSampleStatus[sampleIndex]))
                            {
                                // then we're done
                                return new ParameterValue(status, getValue(sampleIndex));
                            }
                        }
                    }
                }
            }
            else
            {
                // Processing (leftToRight or not) is the same from this point on.
                //  Subract one interval from the first cached timestamp to set up a search baseline.
                //  That baseline will be iterated forward by the sample interval while iterating forward
                //  looking for matches.
                var axisValueInSamples = paramCacheItem.DataResultStartXAxisNanoValue - dataSampleInterval;
                // Each step moves the baseline to the axis value of sampleIndex. Example: start
                // 1000, interval 10, cursor 1025 reads indices 0 to 2 (1000, 1010, 1020) and
                // returns at index 3 (1030).
                for (var sampleIndex = 0; sampleIndex < paramCacheItem.ValidDataLength; sampleIndex++)
                {
                    axisValueInSamples += dataSampleInterval;
                    if (axisValueInSamples > cursorAxisNanoValue)
                    {
                        //  We've searched through the valid sample range and haven't found the exact sample.
                        //  If we are about to print a value for a gap, it should print a blank value
                        return new ParameterValue(status, foundValue);
                    }

                    // The status is overwritten on every step, so the returned status is that of
                    // the last sample at or before the cursor. The value can still come from an
                    // earlier good sample.
                    status = paramCacheItem.DataResultSampleStatus[sampleIndex];
                    if (IsGoodData(status))
                    {
                        foundValue = getValue(sampleIndex);
                    }
                }
            }

            // Reached when the cursor lies at or past the last valid sample in the forward search,
            // or when no good sample is found. With no samples searched at all, it returns
            // DataAvailableFlag with a null value.
            return new ParameterValue(status, foundValue);
        }
    }

    public void RemoveParameterFromCache(Guid parameterInstanceId)
    {
        // Collects the IDs of parameters to delay the removal until a proper time.  Originally designed to avoid problems
        //  while the un-caching worker thread was retrieving data for new parameters.
        lock (cacheRemovalListLock)
        {
            // The flag lets ProcessParameterRemovalList skip the loop cheaply when nothing has
            // been queued.
            parametersToRemoveFromCacheQueue.Add(parameterInstanceId);
            parameterRemovalRequired = true;
        }
    }

    /// <summary>
    /// Returns the timestamp of the nearest sample strictly before the given timestamp whose status
    /// is exactly SampleDataValid. That is stricter than the IsGoodData mask. The binary search
    /// expects the first ValidDataLength timestamps in ascending order.
    /// </summary>
    public long? TimestampOfPreviousSample(Guid parameterInstanceIdentifier, long timestamp)
    {
        if (!paramCache.TryGetValue(parameterInstanceIdentifier, out var paramCacheValue))
        {
            // parameter not found, return nothing
            return null;
        }

        var index = Array.BinarySearch(paramCacheValue.DataResultTimestamps, 0, paramCacheValue.ValidDataLength, timestamp);
        // On an exact hit the loop starts one sample earlier, so a match is never returned for
        // itself. Example: timestamps 100, 200, 300. A timestamp of 250 gives ~2, so index 2 and
        // sample 1 (200) is checked. A timestamp of 200 gives index 1, so sample 0 (100) is
        // checked.
        if (index < 0)
        {
            // binary search's return is a 2's compliment bitwise of the next numerically higher number
            index = ~index;
        }

        for (var sample = index - 1; sample >= 0; sample--)
        {
            if (paramCacheValue.DataResultSampleStatus[sample] == DataStatusType.SampleDataValid)
            {
                return paramCacheValue.DataResultTimestamps[sample];
            }
        }

        return null;
    }

    /// <summary>
    /// No valid range is passed, so UpdateCacheWithEosParameterData takes the compare-lap branch,
    /// which fills every sample with this one statistic.
    /// </summary>
    public void UpdateCacheWithEosParameterDataForCompareLap(Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey, IEosStatistic eosStatistic, IDataRange dataRange)
    {
        UpdateCacheWithEosParameterData(parameterInstanceIdentifier, sessionKey, new List<IEosStatistic>() { eosStatistic }, dataRange);
    }

    /// <summary>
    /// Passing the mapping instance and session controller makes UpdateParameterCacheItemForRange
    /// convert lap bounds and sample timestamps between time and the generic axis.
    /// </summary>
    public void UpdateCacheWithEosParameterDataForGenericXAxisDataRange(Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey, IList<IEosStatistic> eosStatistics, IDataRange dataRange, IDataRange validDataRange, long offset, IXAxisMappingInstance xAxisMappingInstance, ICompositeSessionController builder)
    {
        UpdateCacheWithEosParameterData(parameterInstanceIdentifier, sessionKey, eosStatistics, dataRange, validDataRange, offset, xAxisMappingInstance, builder);
    }

    /// <summary>
    /// Without a mapping instance, lap start and end times are compared directly with the range's
    /// sample timestamps.
    /// </summary>
    public void UpdateCacheWithEosParameterDataForTimeBasedDataRange(Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey, IList<IEosStatistic> eosStatistics, IDataRange dataRange, IDataRange validDataRange, long offset)
    {
        UpdateCacheWithEosParameterData(parameterInstanceIdentifier, sessionKey, eosStatistics, dataRange, validDataRange, offset);
    }

    /// <summary>
    /// Copies one data result into the parameter's cache entry and returns true. It returns false
    /// when the result has no timestamps or parameter instance, is in Summary mode, lacks its
    /// generic request in generic mode, has the wrong interval, has fewer than two samples, or when
    /// a partial update cannot be merged.
    /// </summary>
    public bool UpdateCacheWithParameterData(Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey, IDataResult dataResult, IXAxisMappingInstance xAxisMapping, bool inGenericXAxisMode, GenericXAxisDataRequest dataRequestGenericXAxisData, bool isTimeDeltaParameter, bool isPrimarySessionParameter, bool isDrawLeftToRight, double cursorPercentage)
    {
        if (dataResult?.Result?.Timestamp is null || dataResult.Request?.ParameterInstance is null || dataResult.Request.ParameterInstance!.SampleMode == SampleMode.Summary)
        {
            return false;
        }

        // special result handling for generic axis
        if (inGenericXAxisMode && dataRequestGenericXAxisData is null)
        {
            return false;
        }

        // Everything below runs under cacheLock so a display pass never sees a half-written entry.
        lock (cacheLock)
        {
            timingStopwatch.Restart();
            updateTDiffRequired = true;
            ClearCacheIfRequired();
            ProcessParameterRemovalList();

            // The entry is added before the interval and length checks, so a rejected result can
            // still leave a new entry in paramCache.
            var paramCacheItem = GetParameterCacheItem(parameterInstanceIdentifier);

            // Outside left-to-right mode, a result must have been requested at the displayed
            // interval, within 0.0001. Results requested for an earlier zoom level are dropped.
            if (!isDrawLeftToRight && !DataIntervalMatchesCacheInterval(dataResult.Request))
            {
                return false;
            }

            // An Advancing result carries only new tail samples, so the cached length is kept.
            // Otherwise the result's own sample count becomes the length.
            var dataResultLength = dataResult.Request!.Flags.HasBitFlag(DataRequestFlags.Advancing) ? paramCacheItem.ValidDataLength : dataResult.Result!.SampleCount;
            // GetParamCache also skips entries with fewer than two samples, so such results would
            // never be drawn.
            if (dataResultLength < 2)
            {
                return false;
            }

            // Grow structures if dataResult is larger than current capacity
            if (dataResultLength > paramCacheItem.BoxedArrayLength || dataResult.Request.PartialSampleToAdvance > paramCacheItem.BoxedArrayLength)
            {
                // since we can only spit this out as one blob we can only send one blob so grow based on the largest.
                var grownBy = paramCacheItem.GrowBoxedArrays(dataResultLength);
                // The length is capped at the value GrowBoxedArrays returns, so the copies below
                // never go past what it reports.
                dataResultLength = Math.Min(dataResultLength, grownBy);
            }

            // Update properties on the cache entry
            paramCacheItem.ParameterInstanceIdentifier = parameterInstanceIdentifier;
            paramCacheItem.ParameterCompositeSessionKey = sessionKey;
            paramCacheItem.ValidDataLength = dataResultLength;
            paramCacheItem.IsTimeDeltaParameter = isTimeDeltaParameter;
            paramCacheItem.IsPrimarySessionParameter = isPrimarySessionParameter;
            paramCacheItem.DataResultSampleIntervalValue = dataResult.Request.DesiredInterval;
            // The truncated long copy is the value the offset and cursor arithmetic step by. The
            // double copy is compared with the displayed interval.
            paramCacheItem.DataResultSampleIntervalNanoValue = (long)dataResult.Request.DesiredInterval;
            // For Advancing results the start becomes the cached timestamp at
            // PartialSampleToAdvance. It is read before AdvanceExistingData shifts that sample
            // down to index 0, so afterwards the start and index 0 agree.
            paramCacheItem.DataResultStartXAxisNanoValue = dataResult.Request.Flags.HasBitFlag(DataRequestFlags.Advancing) ? paramCacheItem.DataResultTimestamps[dataResult.Request.PartialSampleToAdvance] : dataResult.Result.Timestamp[0];

            if (inGenericXAxisMode)
            {
                paramCacheItem.DataResultStartXAxisNanoValue = dataRequestGenericXAxisData!.AxisValueStart;
                // (this convert to nanoseconds) For reasons, the GenericXAxisDataRequest DesiredInterval is in seconds and not nanoseconds
                paramCacheItem.DataResultSampleIntervalNanoValue = (long)(dataResult.Request.DesiredInterval * 1E9);
            }

            // Populate the cached structures with the results
            if (isTimeDeltaParameter)
            {
                // Time delta parameters take their values from the TimeDeltaProcessor rather than
                // from the result; only the timestamps are copied from the result.
                TimeDeltaProcessor.UpdateDefaultDataResults(paramCacheItem, dataResultLength);
                Array.Copy(dataResult.Result.Timestamp, paramCacheItem.DataResultTimestamps, dataResultLength);
            }
            else
            {
                // Partial results are shifted and merged into the existing samples, while full
                // results replace them from index 0.
                var isUpdateGood = dataResult.Request.Flags.HasFlag(DataRequestFlags.Advancing) ? UpdateCacheWithPartialRequestResult(dataResult.Result, dataResult.Request.PartialSampleToAdvance, paramCacheItem) : UpdateCacheWithFullRequestResult(dataResult, dataResultLength, cursorPercentage, paramCacheItem);
                if (!isUpdateGood)
                {
                    return false;
                }
            }

            // update timings
            lastUpdateTimeInMs = timingStopwatch.ElapsedTicks / (double)Stopwatch.Frequency * 1000d;
        }

        return true;
    }
    #endregion //IParameterCachee implementation

    /// <summary>
    /// Masks the status down to the GoodDataMask bits; any bit left over makes the value greater
    /// than None and the sample usable.
    /// </summary>
    public static bool IsGoodData(DataStatusType status)
    {
        var weGotUsRule = (DataStatusType)((ushort)status & (ushort)GoodDataMask);
        return weGotUsRule > DataStatusType.None;
    }

    #region Non interface methods

    /// <summary>
    /// Writes NaN and None status into the cached arrays for the gap ahead of the leading edge, so
    /// the blanking stays in the entry until the next update overwrites it.
    /// </summary>
    private void AddLeftToRightGap(int leadingEdgePosition, int gap, BoxedParamCache dataResultResult)
    {
        var start = Math.Max(0, leadingEdgePosition);
        // The loop excludes end, so at most gap minus one samples are blanked. Example: leading
        // edge 400 and gap 50 give end 449, so indices 400 to 448 are blanked, all within the max
        // array's length.
        var end = Math.Min(leadingEdgePosition + gap - 1, dataResultResult.DataResultScaledMaxs.Length - 1);
        for (var index = start; index < end; index++)
        {
            dataResultResult.DataResultScaledMaxs[index] = double.NaN;
            dataResultResult.DataResultScaledMins[index] = double.NaN;
            dataResultResult.DataResultSampleStatus[index] = DataStatusType.None;
        }
    }

    /// <summary>
    /// Only called with cacheLock held. Clearing here rather than in ClearCache means a clear never
    /// happens in the middle of a display pass or an update.
    /// </summary>
    private void ClearCacheIfRequired()
    {
        if (clearCacheRequired)
        {
            paramCache.Clear();
            ReinitializeEventBoxing();
            clearCacheRequired = false;
        }
    }

    private bool DataIntervalMatchesCacheInterval(IDataRequest request)
    {
        // Example: a request at 0.01 matches a displayed interval of 0.01000005, since they differ
        // by far less than 0.0001.
        return Math.Abs(request.DesiredInterval - timebaseValidator.DisplayedSampleIntervalValue) < 0.0001;
    }

    /// <summary>
    /// Walks the cached sample axis values from the entry's start to the first one at or after the
    /// display start. It returns that sample's cache index, the number of display boxes before it,
    /// and its axis value. When every available sample lies before the display start, the index
    /// stays -1.
    /// </summary>
    private Offset FindBoxIndexOffset(IDisplayedAxisAndParameterData boxedDisplayData, BoxedParamCache paramCacheItem, int numBoxedSamplesAvailable)
    {
        // The -1 sentinel makes GetParamCache drop the parameter and PopulateDisplayInterpolated
        // return early.
        var boxIndexOffset = -1;
        long firstAxisValueInBoxedData = 0;
        var boxedMissingSampleOffsetIndex = 0;
        var resultTimestampOffset = paramCacheItem.DataResultStartXAxisNanoValue;
        for (var box = 0; box < numBoxedSamplesAvailable; box++)
        {
            // the box data might be off by a sample or two, so check for equal, defer to greater-than, and save the left-extra-offset and count of missing box samples.
            // Reasons for this are that the parameters from multiple data blobs will approximate to this range but not actually sit exactly on these boxes due to
            // parameters resulting from multiple different blob files and/or partial blob file intervals.
            if (resultTimestampOffset == boxedDisplayData.XAxisStartNanoValue)
            {
                firstAxisValueInBoxedData = resultTimestampOffset;
                boxIndexOffset = box;
                break;
            }

            if (resultTimestampOffset > boxedDisplayData.XAxisStartNanoValue)
            {
                // the parameter potentially missed some number of boxes, so we have to compensate before
                // copying the AxisRangeData.DataMax/Min values into the BoxedMax/Min arrays.
                firstAxisValueInBoxedData = resultTimestampOffset;
                // When the cached data starts later than the display start, the boxes between the
                // display start and this sample are counted as missing, so the display skips them.
                var missingBoxCount = TimeRangeHelpers.GetSampleCount(resultTimestampOffset, boxedDisplayData.XAxisStartNanoValue, boxedDisplayData.XAxisNanoInterval);
                boxedMissingSampleOffsetIndex += (int)missingBoxCount;
                boxIndexOffset = box;
                break;
            }

            resultTimestampOffset += paramCacheItem.DataResultSampleIntervalNanoValue;
        }

        return new Offset(boxIndexOffset, boxedMissingSampleOffsetIndex, firstAxisValueInBoxedData);
    }

    /// <summary>
    /// Returns the statistic at index and writes its lap start and end into the ref arguments,
    /// converted to generic axis nano values when the flag is set. A lap with no EndTime makes
    /// Value throw InvalidOperationException.
    /// </summary>
    private static IEosStatistic GetNextEosStatistic(IList<IEosStatistic> eosStatistics, int index, bool inGenericXAxisMode, IXAxisMappingInstance xAxisMappingInstance, ICompositeSessionController compositeSessionController, ref long eosStatisticStart, ref long eosStatisticEnd)
    {
        var eosStatistic = eosStatistics[index];

        // convert time to generic axis coord
        if (inGenericXAxisMode)
        {
            eosStatisticStart = GenericXAxisNanoValueHelper.ToGenericXAxisNanoValue(xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, eosStatistic.Lap.StartTime));
            eosStatisticEnd = GenericXAxisNanoValueHelper.ToGenericXAxisNanoValue(xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSessionController, eosStatistic.Lap.EndTime!.Value));
        }
        else
        {
            eosStatisticStart = eosStatistic.Lap.StartTime;
            eosStatisticEnd = eosStatistic.Lap.EndTime!.Value;
        }

        return eosStatistic;
    }

    /// <summary>
    /// Get-or-create. A new entry is added at once, so later failures in the caller leave it in
    /// place.
    /// </summary>
    private BoxedParamCache GetParameterCacheItem(Guid parameterInstanceIdentifier)
    {
        if (!paramCache.TryGetValue(parameterInstanceIdentifier, out var paramCacheItem))
        {
            paramCacheItem = new BoxedParamCache();
            paramCache.Add(parameterInstanceIdentifier, paramCacheItem);
        }

        return paramCacheItem;
    }

    /// <summary>
    /// Used when the cached interval differs from the display interval. It copies the cached
    /// samples from BoxIndexOffset into scratch and, for a difference parameter, subtracts the
    /// primary. It then walks cached samples and display boxes together so that each display box
    /// receives at most one sample, up to sampleCount boxes.
    /// </summary>
    private void PopulateDisplayInterpolated(BoxedParamCache paramCacheItem, Offset offset, IParameterBoxedDataForDisplay boxedParameterData, int sampleCount, IDisplayedAxisAndParameterData boxedDisplayData, bool isDistanceCompareMode, BoxedParamCache primaryparamCacheItem)
    {
        var totalSampleCount = paramCacheItem.ValidDataLength - offset.BoxIndexOffset;
        // Also covers a parameter with no usable offset, so its slot keeps the zero counts set at
        // the start of ProcessParameterControllers.
        if (totalSampleCount <= 0 || offset.BoxIndexOffset < 0)
        {
            // This parameter has already reached the end of its cached data.
            return;
        }

        // grow the temp arrays as needed
        var tempBoxedArrayLength = Math.Max(sampleCount, totalSampleCount);
        // Both scratch buffers are grown together, so checking one is enough for the copies and
        // writes below.
        if (tempBoxedParameterData.BoxedArrayLength < tempBoxedArrayLength)
        {
            tempBoxedParameterData.GrowBoxedArrays(tempBoxedArrayLength);
            tempInterpolatedBoxedParameterData.GrowBoxedArrays(tempBoxedArrayLength);
        }

        // need to walk over the cached data to push the interpolated data into temp structures
        Array.Copy(paramCacheItem.DataResultScaledMaxs, offset.BoxIndexOffset, tempBoxedParameterData.BoxedScaledMaxs, 0, totalSampleCount);
        Array.Copy(paramCacheItem.DataResultScaledMins, offset.BoxIndexOffset, tempBoxedParameterData.BoxedScaledMins, 0, totalSampleCount);
        Array.Copy(paramCacheItem.DataResultSampleStatus, offset.BoxIndexOffset, tempBoxedParameterData.BoxedSampleStatus, 0, totalSampleCount);

        if (isDistanceCompareMode && primaryparamCacheItem is not null)
        {
            // A difference parameter is taken from the primary on the cached grid both share (as in
            // PopulateDisplayUninterpolated), before the fit onto the display grid below.
            for (var i = 0; i < totalSampleCount; i++)
            {
                // The primary is read at the same offset and index, so the two entries are
                // expected to share one cached grid.
                tempBoxedParameterData.BoxedScaledMaxs[i] -= primaryparamCacheItem.DataResultScaledMaxs[i + offset.BoxIndexOffset];
                tempBoxedParameterData.BoxedScaledMins[i] -= primaryparamCacheItem.DataResultScaledMins[i + offset.BoxIndexOffset];
            }
        }

        /*
             * The Temp Boxed stuffs are more "raw" data
             * The Boxed stuffs are more like the sample to show
             *
             * Goals right now:
             *   Output a sample that has an interpolated time
             *   If someone changes the sample interval we should be able to produce a "missing data" record when appropriate.
             *   A cursorPosition that is off just a bit from an actual sample needs to be bumped forward to that next sample. And in some cases and entire sample.
             */
        var resultTimestampOffset = boxedDisplayData.XAxisStartNanoValue + (offset.BoxedMissingSampleOffsetCount * boxedDisplayData.XAxisNanoInterval);
        // firstAxisValueInBoxedData follows the axis value of the cached sample, and
        // resultTimestampOffset the axis value of the display box being filled.
        var firstAxisValueInBoxedData = offset.BoxedParamFirstAxisValuePastStart;
        // True when the cached interval is smaller than the display interval, that is, when there
        // are several cached samples per display box.
        var boxedParamIsLargerThanDisplay = paramCacheItem.DataResultSampleIntervalNanoValue < boxedDisplayData.XAxisNanoInterval;
        var interpLastSampleIndex = 0;
        // Cached samples that fall before the current box match none of the branches and are
        // skipped. Example: cache interval 5, display 10, both starting at 1000. 1000 fills box
        // 1000, 1005 is skipped, and 1010 fills box 1010, so every other cached sample is kept.
        for (var tempSampleIndex = 0; tempSampleIndex < totalSampleCount; tempSampleIndex++)
        {
            if (firstAxisValueInBoxedData == resultTimestampOffset)
            {
                tempInterpolatedBoxedParameterData.BoxedScaledMaxs[interpLastSampleIndex] = tempBoxedParameterData.BoxedScaledMaxs[tempSampleIndex];
                tempInterpolatedBoxedParameterData.BoxedScaledMins[interpLastSampleIndex] = tempBoxedParameterData.BoxedScaledMins[tempSampleIndex];
                tempInterpolatedBoxedParameterData.BoxedSampleStatus[interpLastSampleIndex] = tempBoxedParameterData.BoxedSampleStatus[tempSampleIndex];

                interpLastSampleIndex++;
                // Stops once every display box requested for this parameter has been filled.
                if (interpLastSampleIndex == sampleCount)
                {
                    break;
                }

                resultTimestampOffset += boxedDisplayData.XAxisNanoInterval;
            }
            else if (boxedParamIsLargerThanDisplay && firstAxisValueInBoxedData > resultTimestampOffset)
            {
                // do this ('else if', since the above ceilings it these) regardless of data availability to ensure there's marked "missing data" blocks
                // in the display.
                tempInterpolatedBoxedParameterData.BoxedScaledMaxs[interpLastSampleIndex] = tempBoxedParameterData.BoxedScaledMaxs[tempSampleIndex];
                tempInterpolatedBoxedParameterData.BoxedScaledMins[interpLastSampleIndex] = tempBoxedParameterData.BoxedScaledMins[tempSampleIndex];
                // The box still gets this sample's values, but NoTimestamps marks it as a gap.
                tempInterpolatedBoxedParameterData.BoxedSampleStatus[interpLastSampleIndex] = DataStatusType.NoTimestamps;
                interpLastSampleIndex++;
                if (interpLastSampleIndex == sampleCount)
                {
                    break;
                }

                resultTimestampOffset += boxedDisplayData.XAxisNanoInterval;
            }
            else if (!boxedParamIsLargerThanDisplay && firstAxisValueInBoxedData > resultTimestampOffset)
            {
                // If the parameter data interval is larger than our display interval, we include a block of missing data in to the results
                // and then continue the loop without advancing exposedParam.samples.
                while (firstAxisValueInBoxedData > resultTimestampOffset)
                {
                    tempInterpolatedBoxedParameterData.BoxedScaledMaxs[interpLastSampleIndex] = tempBoxedParameterData.BoxedScaledMaxs[tempSampleIndex];
                    tempInterpolatedBoxedParameterData.BoxedScaledMins[interpLastSampleIndex] = tempBoxedParameterData.BoxedScaledMins[tempSampleIndex];
                    tempInterpolatedBoxedParameterData.BoxedSampleStatus[interpLastSampleIndex] = DataStatusType.NoTimestamps;
                    interpLastSampleIndex++;
                    if (interpLastSampleIndex == sampleCount)
                    {
                        break;
                    }

                    resultTimestampOffset += boxedDisplayData.XAxisNanoInterval;
                    // (do not increment the controlling loop variable)
                }
            }

            // goto the next sample in the axis
            if (interpLastSampleIndex == sampleCount)
            {
                break;
            }

            // Moves to the next cached sample's axis value; the box only moves when a box was
            // filled.
            firstAxisValueInBoxedData += paramCacheItem.DataResultSampleIntervalNanoValue;
        }

        var sampleCountToRetrieve = interpLastSampleIndex;

        // The missing count from the offset becomes this slot's skip count, so the drawing starts
        // that many boxes in.
        boxedParameterData.UpdateSampleAndSkipCount(sampleCountToRetrieve, offset.BoxedMissingSampleOffsetCount);
        if (boxedParameterData.BoxedArrayLength < sampleCountToRetrieve)
        {
            boxedParameterData.GrowBoxedArrays(sampleCountToRetrieve);
        }

        // When the difference flag is set but no primary entry was passed, nothing is copied and
        // only the counts set above change.
        if (isDistanceCompareMode)
        {
            if (primaryparamCacheItem is not null)
            {
                //  This is a non-primary session in compare mode
                //  AND THIS PARAMETER IS A DIFF PARAMETER
                var tempminArray = new double[sampleCountToRetrieve];
                var tempMaxArray = new double[sampleCountToRetrieve];

                for (var i = 0; i < sampleCountToRetrieve; i++)
                {
                    // The fitted values are already differences from the primary.
                    tempMaxArray[i] = tempInterpolatedBoxedParameterData.BoxedScaledMaxs[i];
                    tempminArray[i] = tempInterpolatedBoxedParameterData.BoxedScaledMins[i];
                }

                Array.Copy(tempMaxArray, 0, boxedParameterData.BoxedScaledMaxs, 0, sampleCountToRetrieve);
                Array.Copy(tempminArray, 0, boxedParameterData.BoxedScaledMins, 0, sampleCountToRetrieve);
                // Difference samples are all given None status rather than the fitted statuses.
                Array.Fill(boxedParameterData.BoxedSampleStatus, DataStatusType.None, 0, sampleCountToRetrieve);
            }
        }
        else
        {
            //  This is NOT a non-primary session in compare mode
            Array.Copy(tempInterpolatedBoxedParameterData.BoxedScaledMaxs, 0, boxedParameterData.BoxedScaledMaxs, 0, sampleCountToRetrieve);
            Array.Copy(tempInterpolatedBoxedParameterData.BoxedScaledMins, 0, boxedParameterData.BoxedScaledMins, 0, sampleCountToRetrieve);
            Array.Copy(tempInterpolatedBoxedParameterData.BoxedSampleStatus, 0, boxedParameterData.BoxedSampleStatus, 0, sampleCountToRetrieve);
        }
    }

    /// <summary>
    /// Used when the cached interval equals the display interval, so cached samples map one-to-one
    /// onto boxes starting at BoxIndexOffset. Example: offset 3 and a count of 100 copy cache
    /// indices 3 to 102 into display slots 0 to 99. GetParamCache has already capped the count to
    /// the samples available.
    /// </summary>
    private static void PopulateDisplayUninterpolated(BoxedParamCache paramCacheItem, Offset offset, IParameterBoxedDataForDisplay parameterData, int sampleCountToRetrieve, bool isDistanceCompareMode, BoxedParamCache primaryparamCacheItem)
    {
        var totalSampleCount = sampleCountToRetrieve;

        parameterData.UpdateSampleAndSkipCount(totalSampleCount, offset.BoxedMissingSampleOffsetCount);
        if (parameterData.BoxedArrayLength < totalSampleCount)
        {
            parameterData.GrowBoxedArrays(totalSampleCount);
        }

        if (isDistanceCompareMode)
        {
            if (primaryparamCacheItem is not null)
            {
                //This is a non-primary session in compare mode
                //AND THIS PARAMETER IS A DIFF PARAMETER
                var tempminArray = new double[totalSampleCount];
                var tempMaxArray = new double[totalSampleCount];

                for (var i = 0; i < totalSampleCount; i++)
                {
                    // Unlike the interpolated path, the subtraction is done here at copy time, and
                    // this parameter's own statuses are kept.
                    tempMaxArray[i] = paramCacheItem.DataResultScaledMaxs[i + offset.BoxIndexOffset] - primaryparamCacheItem.DataResultScaledMaxs[i + offset.BoxIndexOffset];
                    tempminArray[i] = paramCacheItem.DataResultScaledMins[i + offset.BoxIndexOffset] - primaryparamCacheItem.DataResultScaledMins[i + offset.BoxIndexOffset];
                }

                Array.Copy(tempMaxArray, 0, parameterData.BoxedScaledMaxs, 0, totalSampleCount);
                Array.Copy(tempminArray, 0, parameterData.BoxedScaledMins, 0, totalSampleCount);
                Array.Copy(paramCacheItem.DataResultSampleStatus, offset.BoxIndexOffset, parameterData.BoxedSampleStatus, 0, totalSampleCount);
            }
        }
        else
        {
            //This is NOT a non-primary session in compare mode
            Array.Copy(paramCacheItem.DataResultScaledMaxs, offset.BoxIndexOffset, parameterData.BoxedScaledMaxs, 0, totalSampleCount);
            Array.Copy(paramCacheItem.DataResultScaledMins, offset.BoxIndexOffset, parameterData.BoxedScaledMins, 0, totalSampleCount);
            Array.Copy(paramCacheItem.DataResultSampleStatus, offset.BoxIndexOffset, parameterData.BoxedSampleStatus, 0, totalSampleCount);
        }
    }

    /// <summary>
    /// Fills consecutive display slots, indexed by displayedData, from each available,
    /// non-background parameter set. The walk stops at the first null controller or when paramCount
    /// slots are used. A slot is only advanced when a variant is drawn, is the primary of a
    /// difference set, or is a time delta that is skipped, so a variant that yields nothing lets
    /// the next one reuse its slot.
    /// </summary>
    private void ProcessParameterControllers(IParameterSetProvider paramSetProvider, int paramCount, IDisplayedAxisAndParameterData boxedDisplayData, int sampleCount)
    {
        var displayedData = 0;

        // paramCount comes from the caller's AvailableParameterControllers.Count and bounds every
        // slot index used below.
        boxedDisplayData.SetMaximumParameterArrayCount(paramCount);

        foreach (var parameterSetController in paramSetProvider.ParameterSetControllers)
        {
            // A null controller ends the whole walk, not just that entry.
            if (parameterSetController is null)
            {
                break;
            }

            if (displayedData >= paramCount)
            {
                break;
            }

            // clear left over boxed data
            boxedDisplayData.BoxedParameterData[displayedData].UpdateSampleAndSkipCount(0, 0);

            // A set is drawn as differences only in compare mode, when its primary is flagged as a
            // difference, has an axis mapping with parameter inputs, and has more than one
            // variant.
            if (parameterSetController.IsAvailable && !parameterSetController.IsBackgroundParameter)
            {
                // is this parameter set a difference parameter?
                var isDistanceCompareMode = paramSetProvider.CompositeSessionContainerController.InCompareMode
                    && parameterSetController.Primary is not null
                    && parameterSetController.Primary.IsDifference
                    && parameterSetController.AxisMappingInstance is not null
                    && parameterSetController.AxisMappingInstance.HasParameterInputs
                    && parameterSetController.AvailableParameterControllers is not null
                    && parameterSetController.AvailableParameterControllers.Count > 1;

                Offset offset = null;
                var sampleCountToRetrieve = 0;
                // The primary of a difference set is looked up first, so its cache entry and
                // offset are ready to subtract from the other variants. GetParamCache may advance
                // displayedData through the ref argument.
                var primaryparamCacheItem = parameterSetController.Primary is not null
                    && parameterSetController.Primary.IsDifference
                    && parameterSetController.AvailableParameterControllers is not null
                    && parameterSetController.AvailableParameterControllers.Count > 1
                    ? GetParamCache(parameterSetController.Primary, boxedDisplayData, sampleCount, ref displayedData, out offset, out sampleCountToRetrieve)
                    : null;

                foreach (var variant in parameterSetController.AvailableParameterControllers)
                {

                    Offset localOffset;
                    int localSampleCountToRetrieve;

                    var doNotLoopBack = false;
                    BoxedParamCache paramCacheItem;
                    // Reuses the primary looked up above instead of searching the cache a second
                    // time.
                    if (primaryparamCacheItem is not null && variant == parameterSetController.Primary)
                    {
                        //  We already looked up the primary in the first step.  This is a short cut so we don't have to repeat the cache lookup process.
                        localOffset = offset;
                        // The primary only takes up a slot here; no samples are copied into it.
                        doNotLoopBack = true;
                        paramCacheItem = primaryparamCacheItem;
                        localSampleCountToRetrieve = sampleCountToRetrieve;
                    }
                    else
                    {
                        paramCacheItem = GetParamCache(variant, boxedDisplayData, sampleCount, ref displayedData, out localOffset, out localSampleCountToRetrieve);
                    }

                    // A null result leaves displayedData unchanged, apart from the time delta case
                    // in GetParamCache. The next variant then overwrites the properties
                    // GetParamCache may already have set on that slot.
                    if (paramCacheItem is not null)
                    {
                        // Chooses the one-to-one copy when ExtendedMath.Is treats the cached and
                        // displayed intervals as equal, and fitting otherwise.
                        var dataResultIsSameIntervalAsDisplay = ExtendedMath.Is(paramCacheItem.DataResultSampleIntervalValue, timebaseValidator.DisplayedSampleIntervalValue);
                        var paramData = boxedDisplayData.BoxedParameterData[displayedData];

                        if (doNotLoopBack)
                        {
                            displayedData++;
                        }
                        else
                        {
                            if (dataResultIsSameIntervalAsDisplay)
                            {
                                PopulateDisplayUninterpolated(paramCacheItem, localOffset, paramData, localSampleCountToRetrieve, isDistanceCompareMode, primaryparamCacheItem);
                            }
                            else
                            {
                                // Time delta parameters are never fitted. Their slot is passed
                                // over with no samples written, before the paramCount check below.
                                if (paramCacheItem.IsTimeDeltaParameter)
                                {
                                    displayedData++;
                                    continue;
                                }

                                PopulateDisplayInterpolated(paramCacheItem, localOffset, paramData, sampleCount, boxedDisplayData, isDistanceCompareMode, primaryparamCacheItem);
                            }

                            displayedData++;
                            // Leaves the variant loop once the slots are used up; the next
                            // controller then hits the same check at the top of its loop.
                            if (displayedData >= paramCount)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        //  skip counts are now taken care of within each boxed parameter instance
        boxedDisplayData.BoxedEventsLastItemIndex = displayedData - 1;
        // Reports how long the most recent accepted data update took.
        boxedDisplayData.LastUpdateTimeMs = lastUpdateTimeInMs;
        // Example: 30,000 ticks at a Frequency of 10,000,000 give 3 ms since this pass restarted
        // the stopwatch.
        boxedDisplayData.LastRetrievalTimeMs = timingStopwatch.ElapsedTicks / (double)Stopwatch.Frequency * 1000d;
        // Set even when no parameter was drawn, so the display treats an empty frame as current.
        boxedDisplayData.DataIsValid = true;
    }

    /// <summary>
    /// Returns the cache entry and its offset and count for one variant, or null when it cannot be
    /// drawn. On the way it writes the parameter's properties and id onto the slot at paramIndex. A
    /// time delta parameter from the primary session advances paramIndex, so it still takes up a
    /// slot.
    /// </summary>
    private BoxedParamCache GetParamCache(IParameterController availableParameterController, IDisplayedAxisAndParameterData boxedDisplayData, int sampleCount, ref int paramIndex, out Offset offset, out int sampleCountToRetrieve)
    {
        // Out values are set first so every early return leaves them defined.
        sampleCountToRetrieve = 0;
        offset = new Offset(0, 0, 0);

        if (!paramCache.TryGetValue(availableParameterController.InstanceIdentifier, out var paramCacheItem))
        {
            return null;
        }

        boxedDisplayData.BoxedParameterData[paramIndex].ParameterProperties = parameterPropertyCache.GetPropertiesForParameter(availableParameterController.InstanceIdentifier);
        // Without properties the parameter is not drawn, even when it has cached data.
        if (boxedDisplayData.BoxedParameterData[paramIndex].ParameterProperties is null)
        {
            return null;
        }

        if (paramCacheItem.IsTimeDeltaParameter && paramCacheItem.IsPrimarySessionParameter)
        {
            paramIndex++;
            return null;
        }

        // Only samples that are both valid and within the arrays are offered for display.
        var numBoxedSamplesAvailable = Math.Min(paramCacheItem.ValidDataLength, paramCacheItem.BoxedArrayLength);
        if (numBoxedSamplesAvailable < 2)
        {
            return null;
        }

        boxedDisplayData.BoxedParameterData[paramIndex].InstanceIdentifier = availableParameterController.InstanceIdentifier;

        // the requirements below to identify the box offset and other details are collapsed in "drawLeftToRight" because of the possible
        // dataless space between the left edge and the first sample.
        offset = isLeftToRight ? new Offset(0, 0, 0) : FindBoxIndexOffset(boxedDisplayData, paramCacheItem, numBoxedSamplesAvailable);

        // The boxes before the parameter's first sample are not filled. Example: 800 boxes with 5
        // missing leaves 795. If BoxIndexOffset is 10 and only 700 samples exist, the cap below
        // reduces this to 690.
        sampleCountToRetrieve = sampleCount - offset.BoxedMissingSampleOffsetCount;

        if (offset.BoxIndexOffset + sampleCountToRetrieve > numBoxedSamplesAvailable)
        {
            // request exead the upper limit, cap to known or expected bounds
            sampleCountToRetrieve = numBoxedSamplesAvailable - offset.BoxIndexOffset;
        }

        // Covers a failed offset search and an offset at or beyond the end of the cached data.
        if (offset.BoxIndexOffset == -1 || sampleCountToRetrieve <= 0)
        {
            return null;
        }

        return paramCacheItem;
    }

    /// <summary>
    /// Only called with cacheLock held, so entries vanish between passes and never in the middle of
    /// one. The order in which ids are removed makes no difference.
    /// </summary>
    private void ProcessParameterRemovalList()
    {
        // go over the cached parameters and purge ones that are no longer going to be in use
        lock (cacheRemovalListLock)
        {
            if (parameterRemovalRequired)
            {
                for (var i = parametersToRemoveFromCacheQueue.Count - 1; i >= 0; i--)
                {
                    paramCache.Remove(parametersToRemoveFromCacheQueue[i]);
                }

                parameterRemovalRequired = false;
                parametersToRemoveFromCacheQueue.Clear();
            }
        }
    }

    /// <summary>
    /// Sizes the entry from dataRange.SampleCount and marks it as a primary, non-time-delta
    /// parameter. The range interval is stored as both the double and the nanosecond interval.
    /// totalOffset is subtracted from the start, so the stored start is on the same axis as the
    /// adjusted sample timestamps.
    /// </summary>
    private static void SetEosParameterCacheItemBoxingAndResultData(BoxedParamCache paramCacheItem, Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey, IDataRange dataRange, long totalOffset = 0)
    {
        var resultArrayLength = dataRange.SampleCount;
        // Grow structures if computation is larger than current capacity
        if (resultArrayLength > paramCacheItem.BoxedArrayLength)
        {
            var grownBy = paramCacheItem.GrowBoxedArrays(resultArrayLength);
            resultArrayLength = Math.Min(resultArrayLength, grownBy);
        }

        // Update properties on the cache entry
        paramCacheItem.ParameterInstanceIdentifier = parameterInstanceIdentifier;
        paramCacheItem.ParameterCompositeSessionKey = sessionKey;
        paramCacheItem.ValidDataLength = resultArrayLength;
        paramCacheItem.IsTimeDeltaParameter = false;
        paramCacheItem.IsPrimarySessionParameter = true;
        paramCacheItem.DataResultSampleIntervalValue = dataRange.SampleInterval;
        paramCacheItem.DataResultSampleIntervalNanoValue = dataRange.SampleInterval;
        paramCacheItem.DataResultStartXAxisNanoValue = dataRange.Start - totalOffset; // subtract total offset  - only used for generic data range
    }

    /// <summary>
    /// A lap whose value is null is stored as a missing sample rather than a number.
    /// </summary>
    private static void SetParameterCacheItemSampleResultData(BoxedParamCache paramCacheItem, int sampleIndex, double? value, long timestamp)
    {
        // A lap with no end-of-straight value is missing there.
        if (value is null)
        {
            SetParameterCacheItemSampleResultDataAsMissing(paramCacheItem, sampleIndex, timestamp);
            return;
        }

        SetParameterCacheItemSampleResultData(paramCacheItem, sampleIndex, value.Value, DataStatusType.SampleDataValid, timestamp);
    }

    /// <summary>
    /// Min and max get the same value, so each EOS sample draws as a flat line with no spread.
    /// </summary>
    private static void SetParameterCacheItemSampleResultData(BoxedParamCache paramCacheItem, int sampleIndex, double value, DataStatusType status, long timestamp)
    {
        paramCacheItem.DataResultTimestamps[sampleIndex] = timestamp;
        paramCacheItem.DataResultScaledMins[sampleIndex] = value;
        paramCacheItem.DataResultScaledMaxs[sampleIndex] = value;
        paramCacheItem.DataResultSampleStatus[sampleIndex] = status;
    }

    /// <summary>
    /// NaN values with None status are what IsGoodData rejects and what the cursor lookup skips.
    /// </summary>
    private static void SetParameterCacheItemSampleResultDataAsMissing(BoxedParamCache paramCacheItem, int sampleIndex, long timestamp)
    {
        SetParameterCacheItemSampleResultData(paramCacheItem, sampleIndex, double.NaN, DataStatusType.None, timestamp);
    }

    /// <summary>
    /// Rebuilds a parameter entry from end-of-straight statistics under cacheLock. An empty list
    /// returns before anything is cleared or timed. With a valid range each sample is matched to
    /// its lap; without one, Single requires exactly one statistic and throws
    /// InvalidOperationException otherwise.
    /// </summary>
    private void UpdateCacheWithEosParameterData(Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey, IList<IEosStatistic> eosStatistics, IDataRange dataRange, IDataRange validDataRange = null, long totalOffset = 0, IXAxisMappingInstance xAxisMappingInstance = null, ICompositeSessionController compositeSessionController = null)
    {
        if (!eosStatistics.Any())
        {
            return;
        }

        lock (cacheLock)
        {
            timingStopwatch.Restart();
            ClearCacheIfRequired();
            ProcessParameterRemovalList();

            var paramCacheItem = GetParameterCacheItem(parameterInstanceIdentifier);

            if (validDataRange is not null) // generic/time based axis
            {
                UpdateParameterCacheItemForRange(paramCacheItem, parameterInstanceIdentifier, dataRange, validDataRange, eosStatistics, sessionKey, totalOffset, xAxisMappingInstance, compositeSessionController);
            }
            else // for single overlay EOS value
            {
                UpdateParameterCacheItemForCompareLap(paramCacheItem, parameterInstanceIdentifier, dataRange, eosStatistics.Single(), sessionKey);
            }

            // Recorded like a normal data update so the display reports the same timing for both
            // kinds of data.
            lastUpdateTimeInMs = timingStopwatch.ElapsedTicks / (double)Stopwatch.Frequency * 1000d;
        }
    }

    /// <summary>
    /// Copies a full result from index 0. In left-to-right mode only the leading fraction up to the
    /// cursor is copied, clamped to 0..1, and that count is stored as IndexOfLastLeftToRightSample.
    /// Example: 1000 samples at 0.4 copy 400; a fraction of 1.3 copies all 1000. Array slots past
    /// the copied count keep whatever they held before.
    /// </summary>
    private bool UpdateCacheWithFullRequestResult(IDataResult dataResult, int dataResultLength, double cursorPercentage, BoxedParamCache paramCacheItem)
    {
        var nonEmptySampleCount = dataResultLength;
        if (isLeftToRight)
        {
            // A range ending more than one interval before the cursor lies entirely behind it, so
            // the whole result counts as drawn.
            if (dataResult.Request.DataRange.End < (timebaseValidator.CursorPosition - timebaseValidator.DisplayedSampleIntervalNanoValue))
            {
                cursorPercentage = 1;
            }
            // dataResultLength represents the count of Non-Empty samples
            nonEmptySampleCount = (int)(dataResultLength * Math.Min(Math.Max(0, cursorPercentage), 1));
            nonEmptySampleCount = Math.Min(nonEmptySampleCount, dataResultLength);
            paramCacheItem.IndexOfLastLeftToRightSample = nonEmptySampleCount;
        }

        Array.Copy(dataResult.Result!.Timestamp, paramCacheItem.DataResultTimestamps, nonEmptySampleCount);
        Array.Copy(dataResult.Result!.DataMax, paramCacheItem.DataResultScaledMaxs, nonEmptySampleCount);
        Array.Copy(dataResult.Result.DataMin, paramCacheItem.DataResultScaledMins, nonEmptySampleCount);
        Array.Copy(dataResult.Result.DataStatus, paramCacheItem.DataResultSampleStatus, nonEmptySampleCount);

        return true; // this indicates the value replace was successful
    }

    /// <summary>
    /// Merges an Advancing result by shifting the kept samples down and overlaying the new ones
    /// where their first timestamp matches. Example: ValidDataLength 1000 and advance 50 move
    /// samples 50 to 999 down to 0 to 949. A new first timestamp found at index 940 is then written
    /// from 940 on. It is refused in left-to-right mode or when no exact match exists.
    /// </summary>
    private bool UpdateCacheWithPartialRequestResult(IResultData dataResult, int partialSampleToAdvance, BoxedParamCache paramCacheItem)
    {
        if (isLeftToRight)
        {
            return false;
        }

        var toCopyFromIndex = AdvanceExistingData(paramCacheItem, partialSampleToAdvance);
        if (toCopyFromIndex < 0)
        {
            return false;
        }

        // Only the shifted, still-valid prefix is searched, and it must contain the new result's
        // first timestamp exactly.
        var indexOfLastUsefulSampleInRetrievedData = Array.BinarySearch(paramCacheItem.DataResultTimestamps, 0, toCopyFromIndex, dataResult.Timestamp[0]);
        if (indexOfLastUsefulSampleInRetrievedData < 0)
        {
            return false;
        }

        var paramSampCount = dataResult.SampleCount;
        // Clips the overlay so it ends at the array's end rather than past it. Example: length
        // 1000, index 940 and 100 new samples give a copy of 60.
        if (indexOfLastUsefulSampleInRetrievedData + dataResult.SampleCount >= paramCacheItem.DataResultTimestamps.Length)
        {
            paramSampCount = paramCacheItem.DataResultTimestamps.Length - indexOfLastUsefulSampleInRetrievedData;
        }

        Array.Copy(dataResult.Timestamp, 0, paramCacheItem.DataResultTimestamps, indexOfLastUsefulSampleInRetrievedData, paramSampCount);
        Array.Copy(dataResult.DataMax, 0, paramCacheItem.DataResultScaledMaxs, indexOfLastUsefulSampleInRetrievedData, paramSampCount);
        Array.Copy(dataResult.DataMin, 0, paramCacheItem.DataResultScaledMins, indexOfLastUsefulSampleInRetrievedData, paramSampCount);
        Array.Copy(dataResult.DataStatus, 0, paramCacheItem.DataResultSampleStatus, indexOfLastUsefulSampleInRetrievedData, paramSampCount);
        return true;
    }

    /// <summary>
    /// Writes the one statistic into every sample of the range, stepping the timestamps by the
    /// range interval; a null value marks every sample as missing.
    /// </summary>
    private void UpdateParameterCacheItemForCompareLap(BoxedParamCache paramCacheItem, Guid parameterInstanceIdentifier, IDataRange dataRange, IEosStatistic eosStatistic, CompositeSessionKey sessionKey)
    {
        SetEosParameterCacheItemBoxingAndResultData(paramCacheItem, parameterInstanceIdentifier, sessionKey, dataRange);

        var timeForCacheEntry = dataRange.Start;
        for (var cacheIndex = 0; cacheIndex < dataRange.SampleCount; cacheIndex++)
        {
            SetParameterCacheItemSampleResultData(paramCacheItem, cacheIndex, eosStatistic.EosValue, timeForCacheEntry);
            timeForCacheEntry += dataRange.SampleInterval;
        }
    }

    /// <summary>
    /// Walks the range once, keeping a single current statistic that moves forward at most one per
    /// sample, so the statistics must be in lap order. Lap bounds are compared with the unadjusted
    /// sample value, while the stored timestamp is adjusted and, on the generic path, converted
    /// back to time. A sample inside the valid range but before the current lap's start matches no
    /// branch and keeps its previous contents.
    /// </summary>
    private void UpdateParameterCacheItemForRange(BoxedParamCache paramCacheItem, Guid parameterInstanceIdentifier, IDataRange dataRange, IDataRange validDataRange, IList<IEosStatistic> eosStatistics, CompositeSessionKey sessionKey, long totalOffset, IXAxisMappingInstance xAxisMappingInstance = null, ICompositeSessionController compositeSessionController = null)
    {
        // True only when a mapping instance is passed, which only the generic-axis entry point
        // does.
        var isTimebasedAxis = xAxisMappingInstance is not null;

        SetEosParameterCacheItemBoxingAndResultData(paramCacheItem, parameterInstanceIdentifier, sessionKey, dataRange, totalOffset);

        var currentDataResultTimestamp = dataRange.Start;

        var eosStatisticsIndex = 0;
        long eosStatisticStart = 0;
        long eosStatisticEnd = 0;
        var eosStatistic = GetNextEosStatistic(eosStatistics, 0, isTimebasedAxis, xAxisMappingInstance, compositeSessionController, ref eosStatisticStart, ref eosStatisticEnd);

        for (var cacheIndex = 0; cacheIndex < dataRange.SampleCount; cacheIndex++)
        {
            var adjustedDataResultTimestamp = currentDataResultTimestamp - totalOffset;
            var statusTimestamp = isTimebasedAxis
                ? xAxisMappingInstance!.CalculateTimeFromAbsoluteValue(compositeSessionController, GenericXAxisNanoValueHelper.ToGenericXAxisValue(adjustedDataResultTimestamp))
                : adjustedDataResultTimestamp;

            if (currentDataResultTimestamp >= eosStatisticStart && currentDataResultTimestamp <= eosStatisticEnd)
            {
                SetParameterCacheItemSampleResultData(paramCacheItem, cacheIndex, eosStatistic.EosValue, statusTimestamp);
            }
            else if (currentDataResultTimestamp < validDataRange.Start || currentDataResultTimestamp > validDataRange.End)
            {
                SetParameterCacheItemSampleResultDataAsMissing(paramCacheItem, cacheIndex, statusTimestamp);
            }
            else if (currentDataResultTimestamp > eosStatisticEnd)
            {
                // Moving on writes the next statistic's value for this sample without checking
                // that lap's start. Past the last statistic, samples are marked missing.
                if (eosStatisticsIndex < eosStatistics.Count - 1)
                {
                    eosStatistic = GetNextEosStatistic(eosStatistics, ++eosStatisticsIndex, isTimebasedAxis, xAxisMappingInstance, compositeSessionController, ref eosStatisticStart, ref eosStatisticEnd);
                    SetParameterCacheItemSampleResultData(paramCacheItem, cacheIndex, eosStatistic.EosValue, statusTimestamp);
                }
                else
                {
                    SetParameterCacheItemSampleResultDataAsMissing(paramCacheItem, cacheIndex, statusTimestamp);
                }
            }

            currentDataResultTimestamp += dataRange.SampleInterval;
        }
    }

    /// <summary>
    /// Shifts the samples from partialSampleToAdvance down to index 0 and returns how many were
    /// kept, or -1 when the advance exceeds ValidDataLength. Array.Copy behaves correctly when the
    /// source and destination overlap in the same array. Example: ValidDataLength 1000 and advance
    /// 50 keep 950.
    /// </summary>
    private static int AdvanceExistingData(BoxedParamCache paramCacheItem, int partialSampleToAdvance)
    {
        // Copy existing data up to the sample to advance from if required
        var numberOfSamples = Math.Min(paramCacheItem.DataResultTimestamps.Length, paramCacheItem.ValidDataLength - partialSampleToAdvance);
        if (numberOfSamples < 0)
        {
            return -1;
        }

        // With no advance nothing moves, but the count still bounds the timestamp search in the
        // caller.
        if (partialSampleToAdvance == 0)
        {
            return numberOfSamples;
        }

        Array.Copy(paramCacheItem.DataResultTimestamps, partialSampleToAdvance, paramCacheItem.DataResultTimestamps, 0, numberOfSamples);
        Array.Copy(paramCacheItem.DataResultScaledMaxs, partialSampleToAdvance, paramCacheItem.DataResultScaledMaxs, 0, numberOfSamples);
        Array.Copy(paramCacheItem.DataResultScaledMins, partialSampleToAdvance, paramCacheItem.DataResultScaledMins, 0, numberOfSamples);
        Array.Copy(paramCacheItem.DataResultSampleStatus, partialSampleToAdvance, paramCacheItem.DataResultSampleStatus, 0, numberOfSamples);

        return numberOfSamples;
    }

    #endregion //Non interface methods

    /// <summary>
    /// BoxIndexOffset is the cache index of the first displayed sample, or -1 for none.
    /// BoxedMissingSampleOffsetCount is the number of display boxes before it, and
    /// BoxedParamFirstAxisValuePastStart is that sample's axis value.
    /// </summary>
    private class Offset
    {
        #region Constructors

        public Offset(int boxIndexOffset, int boxedMissingSampleOffsetCount, long boxedParamFirstAxisValuePastStart)
        {
            BoxIndexOffset = boxIndexOffset;
            BoxedMissingSampleOffsetCount = boxedMissingSampleOffsetCount;
            BoxedParamFirstAxisValuePastStart = boxedParamFirstAxisValuePastStart;
        }

        #endregion

        #region Public Properties

        public int BoxedMissingSampleOffsetCount { get; }
        public long BoxedParamFirstAxisValuePastStart { get; }
        public int BoxIndexOffset { get; }

        #endregion
    }
}
