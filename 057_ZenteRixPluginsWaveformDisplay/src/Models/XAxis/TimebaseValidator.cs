/*
 * Turns a composite session's timebase (start/end in nanoseconds) and a pixel sample count into a
 * displayed x-axis window aligned to whole sample intervals. It then widens that window into an
 * extended range for prefetching and publishes the range through RequestData. In time mode the
 * "nano values" are times. In generic axis mode they are axis values scaled by 1e9, converted to
 * and from times through IGenericXAxisAssistant. ValidateTimebase either recomputes the window
 * (ResetLockedAxis) or only slides it (SynchroniseXAxisStartTime/Values), then sizes the prefetch
 * from the panner rate. Last-known fields carry state between calls, so each call depends on the
 * previous one.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using SELNEVO.Core;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;

namespace ZenteRix.Plugins.WaveformDisplay.Models.XAxis
{
    internal sealed class TimebaseValidator : ITimebaseValidator
    {
        #region Fields
        private const int ThrottleDataRequestsDefaultPanningRateIntervalMilliseconds = 200;
        private const int ThrottleDataRequestsAutoPanningIntervalMilliseconds = 200;
        private const int ThrottleDataRequestsMinimumIntervalMilliseconds = 100;
        private const int DataRequestAverageResponseTimeInMilliseconds = 100;
        private const int TargetMaximumNumberOfExtendedSamples = 500;
        private const int ThrottleDataRequestsStepInterval = 100;
        private const int MaximumNumberOfExtendedSamples = 2500;
        private readonly ICircuitStripeDataProvider circuitStripeDataProvider;
        private readonly IGenericXAxisAssistant genericXAxisAssistant;
        private readonly ILogger logger;
        /// <summary>
        /// Mode used on the previous call; a switch between time and generic mode forces a full
        /// reset.
        /// </summary>
        private bool lastKnownModeWasTimeMode;
        /// <summary>
        /// Sample interval from the previous call. ValidateTimebase updates it before
        /// ResetLockedAxis runs, and ResetLockedAxis reads it to compute DisplayedEndTime, so the
        /// two are equal there.
        /// </summary>
        private long lastKnownSampleIntervalInNs;
        /// <summary>
        /// Set by SetLeftToRightOverlayLapDataRequest; while true, a left-to-right validation in
        /// time mode forces a reset and then clears it.
        /// </summary>
        private bool leftToRightTimebaseHasWrapped;
        /// <summary>
        /// False until a reset or sync completes. ValidateTimebase clears it before syncing, so a
        /// sync that returns early forces a reset on the next call.
        /// </summary>
        private bool timebaseInSync;
        /// <summary>
        /// Prefetch sample count cached between calls; it is recomputed only on a reset or a
        /// panner-rate change.
        /// </summary>
        private int additionalSamplesRequiredAtCurrentTimebaseAndPannerRate = MaximumNumberOfExtendedSamples;
        #endregion

        public TimebaseValidator(IGenericXAxisAssistant genericXAxisAssistant, ICircuitStripeDataProvider circuitStripeDataProvider, ILogger logger)
        {
            this.genericXAxisAssistant = genericXAxisAssistant;
            this.circuitStripeDataProvider = circuitStripeDataProvider;
            this.logger = logger;
            this.RequestData = new ValidatedRequestData(true);
            this.LeftToRightRequestData = new ValidatedRequestData(true);
            this.Sectors = new List<SectorMarker>();
        }

        #region Properties
        /// <summary>
        /// Raised with a throttle interval in milliseconds for the listener to apply to data
        /// requests.
        /// </summary>
        public event EventHandler<int> UpdateDataRequestThrottleInterval;

        public CompositeSessionContainerKey CompositeSessionContainerKey { get; private set; }

        public CompositeSessionKey CompositeSessionKey { get; private set; }

        public long CursorPosition { get; private set; }

        public long DisplayedEndNanoValue { get; private set; }

        public long DisplayedEndTime { get; private set; }

        public long DisplayedRangeNanoValue { get; private set; }

        public double DisplayedRangeValue { get; private set; }

        public int DisplayedSampleCount { get; private set; }

        public long DisplayedSampleIntervalNanoValue { get; private set; }

        public double DisplayedSampleIntervalValue { get; private set; }

        public long DisplayedStartNanoValue { get; private set; }

        public long DisplayedStartTime { get; private set; }

        public long ExtendedEndTime { get; private set; }

        public int ExtendedSampleCount { get; private set; }

        public long ExtendedStartTime { get; private set; }

        public ValidatedRequestData LeftToRightRequestData { get; private set; }

        public long LeftToRightTimebaseStartTime { get; private set; }

        public double PanningRate { get; private set; }

        public ValidatedRequestData RequestData { get; private set; }

        public IList<SectorMarker> Sectors { get; set; }

        public bool ShowCircuitStripe { get; set; }

        public bool TimebaseIsValid { get; private set; }
        #endregion

        #region Public Methods
        public void ClearCircuitStripeData()
        {
            this.circuitStripeDataProvider.ClearCircuitStripeData();
        }

        // Method refreshes the circuit stripe offsets.
        public void RefreshCircuitStripeOffsets(bool inTimeMode, ICompositeSessionController session, bool isLive)
        {
            // Non-live sessions update the markers of every lap in the current timebase, and a
            // null session or lap list returns without changes. Live sessions update only the lap
            // under the current point, passed along even if null.
            if (!isLive)
            {
                var completedLaps = session?.GetLapsForCurrentTimebase();

                if (completedLaps == null)
                {
                    return;
                }

                foreach (var lap in completedLaps)
                {
                    this.circuitStripeDataProvider.AddOrUpdateSectorMarkersForLap(session, lap, this.Sectors, inTimeMode, this.CursorPosition, isLive);
                }
            }
            else
            {
                var lap = session?.GetLapUnderCurrentPoint();

                this.circuitStripeDataProvider.AddOrUpdateSectorMarkersForLap(session, lap, this.Sectors, inTimeMode, this.CursorPosition, isLive);
            }
        }

        public void SetLeftToRightOverlayLapDataRequest(long startNanoValue, long startTime, long endTime, bool inTimeMode, bool timebaseWrapped)
        {
            this.logger.Trace($"SetLeftToRightOverlayLapDataRequest - startNanoValue={startNanoValue.ToTimeString(3)},  startTime={startTime.ToTimeString(3)},  endTime={endTime.ToTimeString(3)}, inTimeMode={inTimeMode}, timebaseWrapped={timebaseWrapped}");
            // Records the start and the wrap flag. When the timebase has wrapped, the request is
            // left unchanged and the next left-to-right validation in time mode does a full reset.
            this.LeftToRightTimebaseStartTime = startTime;
            this.leftToRightTimebaseHasWrapped = timebaseWrapped;

            if (!timebaseWrapped)
            {
                // Uses DisplayedSampleIntervalValue and ExtendedSampleCount left by the last
                // ValidateTimebase call.
                this.LeftToRightRequestData.Update(this.CompositeSessionContainerKey, inTimeMode, true, startTime, endTime, this.DisplayedSampleIntervalValue, this.ExtendedSampleCount, startNanoValue);
            }
        }

        public void SetTimebaseIsValid(bool valid)
        {
            this.TimebaseIsValid = valid;
        }

        public void ValidateTimebase(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, IDisplayCache displayCache, bool isComputingTimeDelta, int throttleDataRequestsCurrentInterval, bool inGenericXAxisMode, int sampleCount, bool forceReSync)
        {
            // Convenience overload: the controller's own timebase, no left-to-right overlay, and
            // zero lap distance and zoom range.
            ValidateTimebase(compositeSessionContainerController, compositeSessionController, displayCache, isComputingTimeDelta, throttleDataRequestsCurrentInterval, inGenericXAxisMode, compositeSessionController.Timebase.Start, compositeSessionController.Timebase.End, sampleCount, forceReSync, false, 0, 0);
        }

        public void ValidateTimebase(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, IDisplayCache displayCache, bool isComputingTimeDelta, int throttleDataRequestsCurrentInterval, bool inGenericXAxisMode, long startTime, long endTime, int sampleCount, bool forceReSync, bool isLeftToRight, double lapDistance, double zoomDistanceRange)
        {
            bool inTimeMode = !inGenericXAxisMode;
            long currentTimebaseStart = startTime;
            long currentTimebaseEnd = endTime;

            // Rejects empty, negative or non-positive ranges and fewer than two samples; generic
            // mode later divides by sampleCount - 1.
            if (currentTimebaseStart == currentTimebaseEnd || currentTimebaseStart < 0 || currentTimebaseEnd <= 0 || sampleCount < 2)
            {
                this.SetTimebaseIsValid(false);
                return;
            }

            //Set the timebase as valid
            this.SetTimebaseIsValid(true);

            this.DisplayedSampleCount = sampleCount;

            this.CursorPosition = compositeSessionController.Point;
            // Nanoseconds per displayed sample, truncated. Example: 0 to 10,000,000,000 ns over
            // 1000 samples gives 10,000,000.
            var currentSampleInterval = (long)((currentTimebaseEnd - currentTimebaseStart) / (double)DisplayedSampleCount);
            var isNewcompositeSessionContainerController = compositeSessionContainerController.Key != this.CompositeSessionContainerKey;
            var isNewSessionController = compositeSessionController.Key != this.CompositeSessionKey;

            this.CompositeSessionContainerKey = compositeSessionContainerController.Key;
            this.CompositeSessionKey = compositeSessionController.Key;
            var pannerState = compositeSessionContainerController.PannerState();
            var isLiveSession = compositeSessionController.State == SessionState.Live;

            // Any change of key, interval or mode, a lost sync, an invalid timebase or an explicit
            // request makes the whole displayed window be recomputed rather than slid.
            bool isResetLockedAxis = forceReSync || isNewSessionController || isNewcompositeSessionContainerController || !this.timebaseInSync || !this.TimebaseIsValid || this.lastKnownSampleIntervalInNs != currentSampleInterval || this.lastKnownModeWasTimeMode != inTimeMode;
            // Passed to ResetLockedAxis as overrideSavedGenericZoomLevel. It is true for non-live
            // sessions, for scrolling, for an interval change, and for one specific
            // zoomDistanceRange value in generic mode.
            bool refreshMeasurementFunctionStore = this.lastKnownSampleIntervalInNs != currentSampleInterval || (!inTimeMode && Math.Abs(zoomDistanceRange - 500) < double.Epsilon) || !isLiveSession || pannerState == PanningState.Scrolling;//For the live session currently the timebase has more samples then the panning  limit. 
            // Must be stored before ResetLockedAxis, which reads this field for the end time.
            this.lastKnownSampleIntervalInNs = currentSampleInterval;
            this.lastKnownModeWasTimeMode = inTimeMode;
            

            var isResetLockedSuccess = false;
            if (isResetLockedAxis)
            {
                isResetLockedSuccess = this.ResetLockedAxis(currentTimebaseStart, inTimeMode, compositeSessionController, currentSampleInterval, isLeftToRight, lapDistance, refreshMeasurementFunctionStore, zoomDistanceRange);

                // On a failed reset nothing downstream is computed, and the previous extended
                // range and RequestData are kept.
                if (!isResetLockedSuccess)
                {
                    this.SetTimebaseIsValid(false);
                    return;
                }

                // Event boxing is reinitialised only after a successful full reset.
                displayCache.ReinitializeEventBoxing();
            }
            else if (!isLeftToRight)
            {
                // Cleared first, so that if the sync method bails out the next call takes the
                // reset path.
                this.timebaseInSync = false;
                if (inTimeMode)//Time mode
                {
                    this.SynchroniseXAxisStartTime(currentTimebaseStart);
                }
                else
                {
                    //Distance
                    this.SynchroniseXAxisStartValues(compositeSessionController, currentTimebaseEnd);
                }
            }
            else if (inTimeMode && this.leftToRightTimebaseHasWrapped)
            {
                //This only seems to happen when we change track from the drop down case 35553 - the rest of the time the lap is reset
                isResetLockedSuccess = this.ResetLockedAxis(currentTimebaseStart, inTimeMode, compositeSessionController, currentSampleInterval, isLeftToRight, lapDistance, refreshMeasurementFunctionStore, zoomDistanceRange);

                if (!isResetLockedSuccess)
                {
                    this.SetTimebaseIsValid(false);
                    return;
                }

                // Cleared so that following left-to-right calls skip the reset unless the timebase
                // wraps again.
                this.leftToRightTimebaseHasWrapped = false;
            }

            // A zero or negative interval would keep the extension loops below from advancing; the
            // auto-panning loop would never end.
            if (this.DisplayedSampleIntervalNanoValue <= 0)
            {
                this.SetTimebaseIsValid(false);
                return;
            }

            var extendedXAxisStartNanoValue = this.DisplayedStartNanoValue;
            var extendedXAxisEndNanoValue = this.DisplayedEndNanoValue;
            // Starts from the displayed count; each interval added at either side adds one sample.
            var totalRequiredExtendedSampleCount = this.DisplayedSampleCount;
            var proposedThrottleInterval = throttleDataRequestsCurrentInterval;
            var currentPannerRate = compositeSessionContainerController.PannerRate();
            // Floating-point comparison through ExtendedMath rather than !=.
            var hasPannerRateChanged = ExtendedMath.IsNot(currentPannerRate, this.PanningRate);
            var autoPanning = pannerState == PanningState.AutoPanning;
            var prependSampleCount = 0;
            var appendSampleCount = 0;
            var extraSamplesRequired = additionalSamplesRequiredAtCurrentTimebaseAndPannerRate;

            // Live sessions always ask for the auto-panning interval whenever the current interval
            // differs, independent of the computed proposal.
            if (isLiveSession && proposedThrottleInterval != ThrottleDataRequestsAutoPanningIntervalMilliseconds)
            {
                //Set the proposed throttle interval for auto panning when the interval has changed
                //Because this property is not getting the 'set' call until compositeSessionContainerController.ProposedThrottleInterval is UPDATED!
                this.UpdateDataRequestThrottleInterval?.Invoke(this, ThrottleDataRequestsAutoPanningIntervalMilliseconds);
            }

            // The prefetch size and throttle proposal are recomputed only here; otherwise the
            // cached count from the last reset or rate change is reused.
            if (isResetLockedAxis || hasPannerRateChanged)
            {
                //How much extra data we need to fit the maximum number of samples in the available time
                extraSamplesRequired = MaximumNumberOfExtendedSamples;

                //What we estimate the initial proposed throttle interval to be
                proposedThrottleInterval = ThrottleDataRequestsDefaultPanningRateIntervalMilliseconds;

                var currentTimeRange = currentTimebaseEnd - currentTimebaseStart;

                // Rate stepping runs only when not auto-panning; auto panning just scales the
                // sample count to the current interval.
                CalculateThrottleIntervalAndSamplesRequired(currentTimeRange, sampleCount, currentPannerRate, !autoPanning, ref proposedThrottleInterval, ref extraSamplesRequired);

                //Set the calculated proposedThrottleInterval in the service
                if (!isLiveSession && proposedThrottleInterval != throttleDataRequestsCurrentInterval)
                {
                    //Set the proposed throttle interval when the interval has changed
                    //Because this property is not getting the 'set' call until compositeSessionContainerController.ProposedThrottleInterval is UPDATED!
                    this.UpdateDataRequestThrottleInterval?.Invoke(this, proposedThrottleInterval);
                }

                // Cached so the next call can detect a rate change.
                this.PanningRate = currentPannerRate;
                this.additionalSamplesRequiredAtCurrentTimebaseAndPannerRate = extraSamplesRequired;
            }

            // The whole session range limits the extension; in generic mode it is converted into
            // nano axis values to match the displayed values.
            var entireStartValue = compositeSessionController.StartTime;
            var entireEndValue = compositeSessionController.EndTime;

            if (!inTimeMode)
            {
                entireStartValue = this.genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController, entireStartValue);
                entireEndValue = this.genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController, entireEndValue);
            }

            if (autoPanning)
            {
                //If this is auto-panning, the only change required is an addition onto the end of our X axis
                var xAxisEndIsWithinTimelineBounds = false;
                // Steps the end forward one interval at a time while it is below the session end.
                // Example: end 100, interval 10, session end 125 steps to 110, 120 and 130.
                while (extendedXAxisEndNanoValue < entireEndValue)
                {
                    xAxisEndIsWithinTimelineBounds = true;
                    extendedXAxisEndNanoValue += this.DisplayedSampleIntervalNanoValue;
                    totalRequiredExtendedSampleCount++;
                }

                // The last step went past the limit, so it is undone. In the example the end is
                // 120 with two samples added; the end always lands strictly below the session end.
                if (xAxisEndIsWithinTimelineBounds)
                {
                    totalRequiredExtendedSampleCount--;
                    extendedXAxisEndNanoValue -= this.DisplayedSampleIntervalNanoValue;
                }
                // Auto panning prefetches only before the start, since the end has already been
                // pushed to the data limit.
                prependSampleCount = extraSamplesRequired;//pre fetch
            }
            else
            {
                //If this is not auto-panning, we want to pre-fetch data at both the start and end
                appendSampleCount = extraSamplesRequired;//pre fetch
                prependSampleCount = extraSamplesRequired;
            }

            if (prependSampleCount != 0)
            {
                var xAxisStartIsWithinTimelineBounds = false;
                // If the whole prepend fits before the session start, the start moves in one jump;
                // otherwise it moves one interval at a time until the next step would cross the
                // start.
                var requiredExtendedStartPoint = prependSampleCount * this.DisplayedSampleIntervalNanoValue;
                if (extendedXAxisStartNanoValue - requiredExtendedStartPoint >= entireStartValue)
                {
                    xAxisStartIsWithinTimelineBounds = true;
                    extendedXAxisStartNanoValue -= requiredExtendedStartPoint;
                    totalRequiredExtendedSampleCount += prependSampleCount;
                }

                if (!xAxisStartIsWithinTimelineBounds)
                {
                    // Example: start 1000, interval 10, 500 samples requested (5000) and session
                    // start 0 takes 100 single steps down to 0.
                    for (var extendedSampleCounter = 0; extendedSampleCounter < prependSampleCount; extendedSampleCounter++)
                    {
                        if (extendedXAxisStartNanoValue - this.DisplayedSampleIntervalNanoValue < entireStartValue)
                        {
                            break;
                        }

                        extendedXAxisStartNanoValue -= this.DisplayedSampleIntervalNanoValue;
                        totalRequiredExtendedSampleCount++;
                    }
                }
            }

            if (appendSampleCount != 0)
            {
                var xAxisEndIsWithinTimelineBounds = false;
                // Mirror of the prepend: jump if the full append fits before the session end, else
                // step one interval at a time.
                var requiredExtendedEndPoint = appendSampleCount * this.DisplayedSampleIntervalNanoValue;
                if (extendedXAxisEndNanoValue + requiredExtendedEndPoint <= entireEndValue)
                {
                    xAxisEndIsWithinTimelineBounds = true;
                    extendedXAxisEndNanoValue += requiredExtendedEndPoint;
                    totalRequiredExtendedSampleCount += appendSampleCount;
                }

                if (!xAxisEndIsWithinTimelineBounds)
                {
                    for (var extendedSampleCounter = 0; extendedSampleCounter < appendSampleCount; extendedSampleCounter++)
                    {
                        if (extendedXAxisEndNanoValue + this.DisplayedSampleIntervalNanoValue > entireEndValue)
                        {
                            break;
                        }

                        extendedXAxisEndNanoValue += this.DisplayedSampleIntervalNanoValue;
                        totalRequiredExtendedSampleCount++;
                    }
                }
            }

            // In time mode the nano values are already times and are published as they are.
            this.ExtendedStartTime = extendedXAxisStartNanoValue;
            this.ExtendedEndTime = extendedXAxisEndNanoValue;
            this.ExtendedSampleCount = totalRequiredExtendedSampleCount;

            if (!inTimeMode)
            {
                var extendedXAxisStartValue = extendedXAxisStartNanoValue / 1e9;
                var extendedXAxisEndValue = extendedXAxisEndNanoValue / 1e9;

                // A non-positive axis start falls back to the caller's startTime instead of
                // converting the value.
                if (extendedXAxisStartValue > 0)
                {
                    this.ExtendedStartTime = this.genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(compositeSessionController, extendedXAxisStartValue);
                }
                else
                {
                    this.ExtendedStartTime = startTime;
                }
                this.ExtendedEndTime = this.genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(compositeSessionController, extendedXAxisEndValue);
            }

            // Publishes the extended range, interval and count as the data request for this
            // container.
            this.RequestData.Update(this.CompositeSessionContainerKey, inTimeMode, isLiveSession, this.ExtendedStartTime, this.ExtendedEndTime, this.DisplayedSampleIntervalValue, this.ExtendedSampleCount, extendedXAxisStartNanoValue);
        }

        /// <summary>
        /// Each pass recomputes the prefetch sample count using proposedThrottleInterval plus one
        /// step, clamps it to 2500, then lowers the interval by one step. Passes stop once the
        /// count is at or below 500 or the interval reaches 100 ms. From the default of 200 ms at
        /// most one pass runs. Example: range 10,000,000,000 ns, 1000 samples, rate 1: 1,000,000 ×
        /// 300 / 1e10 × 1000 = 30 samples.
        /// </summary>
        private void CalculateThrottleIntervalAndSamplesRequired(double currentTimeRange, int sampleCount, double pannerRate, bool calculateRate, ref int proposedThrottleInterval, ref int pixelsRequiredCurrentPannerRate)
        {
            // calculateRate should be false when in auto panning mode.
            if (calculateRate)
            {
                while (pixelsRequiredCurrentPannerRate > TargetMaximumNumberOfExtendedSamples && proposedThrottleInterval > ThrottleDataRequestsMinimumIntervalMilliseconds)
                {
                    // This logic's math allows us to calculate the 'proposedThrottleInterval' from the numbers we know.
                    // This was created from the simple linear equation (m = y / x => x = y / m) where:
                    //
                    //      'y' is the number of pixels required to fit 'pannerRate' milliseconds of panning within 100% of the viewport
                    //      'm' is the number of pixels per millisecond for the CURRENT 'proposedThrottleInterval'
                    //      'x' is the value we want to return back from this framework method, for which we are solving our math problem
                    //
                    // Ultimately, we want to figure out exactly what proposedThrottleInterval is required for the current timebase and by the
                    // pannerRate (value is in pixels) as available to the dataRequest management
                    // The equation above was extended upon. The calculation is shown below:
                    //      time                                          1    pixels           proposedThrottleInterval
                    //      ___________data   (1000000 *  ____________________________)    * ___________pixels         =  required ProposedThrottleInterval
                    //        pixel              proposedThrottleInterval   time           _____affected
                    //                                                    ___________         data
                    //                                                    time  

                    //increase the proposed throttle interval to a value lower than the proposed
                    //so that the calc below actually applies the throttle interval increase to
                    //the calculation.
                    var multiplier = 1000000 * (proposedThrottleInterval + ThrottleDataRequestsStepInterval) / currentTimeRange * sampleCount;
                    // Math.Abs makes a negative panner rate give a positive count; the cap keeps
                    // the prefetch at most 2500 samples.
                    pixelsRequiredCurrentPannerRate = (int)Math.Min(Math.Abs(multiplier * pannerRate), MaximumNumberOfExtendedSamples);
                    proposedThrottleInterval -= ThrottleDataRequestsStepInterval;
                }
            }
            else
            {
                // Auto panning keeps the proposed interval and only recomputes the sample count
                // with the same formula.
                var multiplier = 1000000 * (proposedThrottleInterval + ThrottleDataRequestsStepInterval) / currentTimeRange * sampleCount;
                pixelsRequiredCurrentPannerRate = (int)Math.Min(Math.Abs(multiplier * pannerRate), MaximumNumberOfExtendedSamples);
            }
        }

        /// <summary>
        /// Aligns the start down to a whole interval and sets the end count × interval later, also
        /// aligned. Time mode derives range and interval directly from these. Generic mode picks an
        /// axis distance, splits it into count - 1 intervals, snaps the axis end to a whole
        /// interval and converts both ends back to times. It returns false when the axis end holds
        /// zero whole intervals. On success it refreshes the circuit stripe and marks the timebase
        /// in sync.
        /// </summary>
        private bool ResetLockedAxis(long currentTimebaseStart, bool inTimeMode, ICompositeSessionController session, long currentSampleInterval, bool isLeftToRight, double lapDistance, bool overrideSavedGenericZoomLevel, double zoomDistanceRange)
        {
            // Example: start 1,234,567,890 with interval 10,000,000 aligns to 1,230,000,000.
            this.DisplayedStartTime = currentTimebaseStart - (currentTimebaseStart % currentSampleInterval);
            this.DisplayedEndTime = this.DisplayedStartTime + (this.DisplayedSampleCount * this.lastKnownSampleIntervalInNs);
            this.DisplayedEndTime -= this.DisplayedEndTime % currentSampleInterval;

            //Take the total range and recalculate to make sure each interval marker fits neatly withing the total range and begin at the start of the timebase 
            if (inTimeMode)
            {
                this.DisplayedStartNanoValue = this.DisplayedStartTime;
                this.DisplayedEndNanoValue = this.DisplayedEndTime;
                this.DisplayedRangeValue = this.DisplayedEndTime - this.DisplayedStartTime;
                this.DisplayedRangeNanoValue = this.DisplayedEndTime - this.DisplayedStartTime;
                // Example: range 10,000,000,000 over 1000 samples gives 10,000,000 per sample.
                this.DisplayedSampleIntervalValue = this.DisplayedRangeValue / this.DisplayedSampleCount;
                this.DisplayedSampleIntervalNanoValue = this.DisplayedRangeNanoValue / this.DisplayedSampleCount;
            }
            else
            {
                double lapDistanceToUse;
                if (isLeftToRight)
                {
                    lapDistanceToUse = lapDistance;
                }
                else
                {
                    // UI Scenario: if the user is at a different point than the last generic zoomenss (distance),
                    //              we should calculate the lapDistanceToUse as the distance between those two points.
                    // ZoomDistanceRange may have been set when switching modes ie going from time to distance.
                    if (overrideSavedGenericZoomLevel)
                    {
                        var startPointGenericMode = this.genericXAxisAssistant.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, this.DisplayedStartTime);
                        var endPointGenericMode = this.genericXAxisAssistant.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, this.DisplayedEndTime);
                        // When both ends sit at the same axis value the measured distance is zero,
                        // so the supplied zoom range is used instead.
                        lapDistanceToUse = ExtendedMath.Is(startPointGenericMode - endPointGenericMode, 0) ? zoomDistanceRange : endPointGenericMode - startPointGenericMode;
                    }
                    else
                    {
                        lapDistanceToUse = zoomDistanceRange;
                    }
                }

                var lapDistanceInNanoToUse = (long)(lapDistanceToUse * 1e9);

                this.DisplayedRangeValue = lapDistanceToUse;
                // count - 1 gaps between count samples. Example: 500 over 1001 samples gives 0.5.
                this.DisplayedSampleIntervalValue = lapDistanceToUse / (this.DisplayedSampleCount - 1);
                this.DisplayedSampleIntervalNanoValue = lapDistanceInNanoToUse / (this.DisplayedSampleCount - 1);
                // Number of whole intervals from the axis origin up to the axis value at the end
                // time, truncated.
                var temp = (long)(this.genericXAxisAssistant.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, this.DisplayedEndTime) / this.DisplayedSampleIntervalValue);

                var calculatedEndPoint = 0d;
                var calculatedStartPoint = 0d;

                if (temp == 0)
                {
                    return false;
                }
                //This is for the left to right when first selecting a lap
                else if (isLeftToRight)
                {
                    calculatedStartPoint = this.genericXAxisAssistant.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, this.DisplayedStartTime);
                    calculatedEndPoint = calculatedStartPoint + lapDistanceToUse;
                }
                else
                {
                    // Snaps the end down to a whole interval. Example: axis end 1234.7, interval
                    // 0.5 gives temp 2469, end 1234.5 and start 734.5 for a range of 500.
                    calculatedEndPoint = temp * this.DisplayedSampleIntervalValue;
                    calculatedStartPoint = calculatedEndPoint - lapDistanceToUse;
                }

                // If the start is at or before zero, DisplayedStartTime keeps the aligned time
                // computed at the top.
                if (calculatedStartPoint > 0)
                {
                    this.DisplayedStartTime = this.genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(session, calculatedStartPoint);
                }

                this.DisplayedEndTime = this.genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(session, calculatedEndPoint);

                this.DisplayedStartNanoValue = (long)(calculatedStartPoint * 1e9);
                this.DisplayedEndNanoValue = (long)(calculatedEndPoint * 1e9);
                this.DisplayedRangeNanoValue = this.DisplayedEndNanoValue - this.DisplayedStartNanoValue;
            }

            if (this.ShowCircuitStripe)
            {
                this.RefreshCircuitStripeOffsets(inTimeMode, session, session.State == SessionState.Live);
            }

            this.timebaseInSync = true;
            return true;
        }

        private void SynchroniseXAxisStartTime(long currentTimebaseStart)
        {
            // With no start or interval yet, it returns without marking sync, so the next
            // validation does a full reset.
            if (this.DisplayedStartTime == 0 || this.DisplayedSampleIntervalNanoValue == 0)
            {
                return;
            }

            // Moves the window to the new start on the interval grid and keeps the range; in time
            // mode the nano values equal the times.
            this.DisplayedStartTime = TimeRangeHelpers.AlignStartToBoundary(this.DisplayedStartTime, currentTimebaseStart, this.DisplayedSampleIntervalNanoValue);
            this.DisplayedEndTime = this.DisplayedStartTime + this.DisplayedRangeNanoValue;
            this.DisplayedStartNanoValue = this.DisplayedStartTime;
            this.DisplayedEndNanoValue = this.DisplayedEndTime;
            this.timebaseInSync = true;
        }

        private void SynchroniseXAxisStartValues(ICompositeSessionController session, long currentTimebaseEnd)
        {
            // The axis value at the timebase end, scaled by 1e9 to match the stored nano values.
            var temp = (long)(this.genericXAxisAssistant.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, currentTimebaseEnd) * 1e9);
            // An unchanged end or a missing interval leaves the window as it is, without marking
            // sync.
            if (temp == this.DisplayedEndNanoValue || this.DisplayedSampleIntervalNanoValue <= 0)
            {
                return;
            }
            this.DisplayedEndNanoValue = TimeRangeHelpers.AlignEndToBoundary(temp, this.DisplayedEndNanoValue, this.DisplayedSampleIntervalNanoValue);
            // Keeps the previous range, so the window slides rather than rescales.
            this.DisplayedStartNanoValue = this.DisplayedEndNanoValue - this.DisplayedRangeNanoValue;

            // The start time is converted only for a positive axis start; otherwise the previous
            // DisplayedStartTime remains.
            if (this.DisplayedStartNanoValue > 0)
            {
                this.DisplayedStartTime = this.genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(session, this.DisplayedStartNanoValue / 1e9);
            }
            this.DisplayedEndTime = this.genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(session, this.DisplayedEndNanoValue / 1e9);
            this.timebaseInSync = true;
        }
        #endregion
    }
}
