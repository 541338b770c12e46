/*
 * Fills time-delta traces: for each display sample, the difference in seconds between when the
 * primary session and each other session reached the same point along the x axis. The primary
 * session's time-delta cache entry supplies the sample timestamps. A first pass stores, per index,
 * the time into the lap (or since the cursor) and the axis distance into the lap. A second pass
 * maps each distance onto every other time-delta parameter's session, adjusted by offsets and
 * optional lap auto-fit, and writes the converted difference into its min and max arrays. The
 * cache dictionary is passed in and written in place, so its entries change under the caller.
 * FromCursorPoint is set on the first run and reused until a caller changes it.
 */
#region Using directives

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using SELNEVO.Core;

using System;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api.Extensions;
#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta
{
    internal sealed class TimeDeltaProcessor : ITimeDeltaProcessor
    {
        /// <summary>
        /// Divides nanosecond differences into seconds; 1,500,000,000 ns becomes 1.5.
        /// </summary>
        internal const double NsToSecondDivider = 1000000000.0;

        private readonly IAutoFitHelper autoFitHelper;

        internal readonly int CacheItemMaximumArraySize;

        /// <summary>
        /// Never written after construction, so every element keeps the enum's default value;
        /// UpdateDefaultDataResults copies from it.
        /// </summary>
        private readonly DataStatusType[] defaultDataStatus;

        private readonly IGenericXAxisAssistant genericXAxisAssistant;

        private readonly Dictionary<Guid, ParameterBoxedDataForCache> parametersCache;

        /// <summary>
        /// Scratch arrays reused between calls; they only grow, to the boxed length of the primary
        /// entry.
        /// </summary>
        private long[] primarySessionDeltaTimes;

        private double[] primarySessionDistances;

        /// <summary>
        /// The primary session's time-delta entry chosen by the last successful
        /// AssignPrimarySessionTDiffParameter call.
        /// </summary>
        private ParameterBoxedDataForCache tempBoxedDataForCache;

        private TimeDiffStart timeDiffStart;

        public TimeDeltaProcessor(Dictionary<Guid, ParameterBoxedDataForCache> parametersCache, IGenericXAxisAssistant genericXAxisAssistant, IAutoFitHelper autoFitHelper, int cacheItemMaximumArraySize)
        {
            this.parametersCache = parametersCache;
            this.genericXAxisAssistant = genericXAxisAssistant;
            this.autoFitHelper = autoFitHelper;

            this.primarySessionDeltaTimes = new long[0];
            this.primarySessionDistances = new double[0];

            this.CacheItemMaximumArraySize = cacheItemMaximumArraySize;
            this.defaultDataStatus = new DataStatusType[cacheItemMaximumArraySize];
        }

        public long? FromCursorPoint { get; set; }

        public ICompositeSessionController ActivePrimarySession { get; private set; }

        public TimeDiffStart Start
        {
            get => this.timeDiffStart;
            set
            {
                if (this.timeDiffStart == value)
                {
                    return;
                }

                this.timeDiffStart = value;
            }
        }

        #region Routines

        /// <summary>
        /// Clear the time delta calculations for parameters in this cache item, so that data result array is just 
        /// like it would have been when read in from the session's OC.
        /// </summary>
        private void ClearAllTimeDeltaParameterData()
        {
            // This includes the primary entry, so every time-delta trace becomes NaN with
            // Insufficient status from index 0.
            foreach (var cachedParam in this.parametersCache.Values)
            {
                if (cachedParam.IsTimeDeltaParameter)
                {
                    ClearRemainingParameterValues(0, cachedParam);
                }
            }
        }

        public void GenerateTimeDeltaData(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController session)
        {
            // Cursor mode is chosen only when Start equals TimeDiffStart.Cursor.
            GenerateTimeDeltaData(compositeSessionContainerController, session, this.timeDiffStart == TimeDiffStart.Cursor);
        }

        private void GenerateTimeDeltaData(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController session, bool fromCursor)
        {
            // Time delta parameters are generated in reverse because they sample relative to other parameters.
            // Run through primary session to get the start times for all trace samples, then run through
            // other parmaeters and calculate based on their sample time.

            var timeDeltas = 0;

            // Without a primary time-delta parameter there is nothing to measure against, so all
            // time-delta traces are blanked.
            if (!AssignPrimarySessionTDiffParameter())
            {
                this.ClearAllTimeDeltaParameterData();
                return;
            }

            if (this.primarySessionDeltaTimes.Length < this.tempBoxedDataForCache.BoxedArrayLength)
            {
                this.primarySessionDeltaTimes = new long[this.tempBoxedDataForCache.BoxedArrayLength];
            }

            if (this.primarySessionDistances.Length < this.tempBoxedDataForCache.BoxedArrayLength)
            {
                this.primarySessionDistances = new double[this.tempBoxedDataForCache.BoxedArrayLength];
            }

            // If the session's current point lies in no lap, all time-delta traces are blanked and
            // nothing else is computed.
            if (session.GetLapUnderCurrentPoint() == null)
            {
                this.ClearAllTimeDeltaParameterData();
                return;
            }

            // The cursor position is latched: once set, it is reused on later calls instead of the
            // session's current point.
            var cursorPosition = this.FromCursorPoint ?? session.Point;
            this.FromCursorPoint = cursorPosition;

            this.ActivePrimarySession = session;

            // In non-cursor mode cursorLap may be null; every later use of it sits behind a
            // fromCursor check.
            var cursorLap = session.GetLapUnderPoint(cursorPosition);
            if (fromCursor && cursorLap == null)
            {
                this.ClearAllTimeDeltaParameterData();
                return;
            }

            for (var i = 0; i < this.tempBoxedDataForCache.ValidDataLength; i++)
            {
                var timestamp = this.tempBoxedDataForCache.DataResultTimestamps[i];
                if (timestamp == 0)
                {
                    continue; // Do nothing, no data available for this scaled pixel.
                }
                if (fromCursor)
                {
                    // In cursor mode only samples from the cursor up to the end of the cursor's
                    // lap count; the first sample past the lap end stops the scan.
                    if (timestamp > cursorLap.EndTime)
                    {
                        break;
                    }
                    if (timestamp < cursorPosition)
                    {
                        continue;
                    }
                }
                
                var startTime = session.GetLapUnderPoint(this.tempBoxedDataForCache.DataResultTimestamps[i])?.StartTime;
                if (!startTime.HasValue)
                {
                    // Stops filling here; timeDeltas still marks the last index already written.
                    break;
                }
                // Example: a timestamp of 5,000,000,000 with the cursor at 3,000,000,000 stores
                // 2,000,000,000; outside cursor mode the lap start is subtracted instead.
                this.primarySessionDeltaTimes[i] = fromCursor ? timestamp - cursorPosition : timestamp - startTime.Value;
                this.primarySessionDistances[i] = this.genericXAxisAssistant.GetAxisValueIntoLapAtTimestamp(timestamp);

                // Because this starts at 0, the second pass visits index 0 even when no primary
                // sample was written.
                timeDeltas = i;
            }

            // Axis position of the cursor within its lap; used only in cursor mode, for the
            // cursor-time correction below.
            var timeDiffOffsetInMs = this.genericXAxisAssistant.GetAxisValueIntoLapAtTimestamp(cursorPosition);

            foreach (var cachedParam in this.parametersCache.Values)
            {
                // The primary entry is the reference, and parameters that are not time-delta
                // parameters are left alone.
                if (!cachedParam.IsTimeDeltaParameter || cachedParam.IsPrimarySessionParameter) continue;

                var secondarySession = compositeSessionContainerController.GetCompositeSession(cachedParam.ParameterCompositeSessionKey);

                // Offset of the secondary session on the generic axis, added to every distance for
                // this parameter.
                var secondarySessionOffsetInMs = secondarySession.ToGenericOffset(this.genericXAxisAssistant.MappingInstance);

                // Calculate a relative distance away from the cursor, based on time
                for (var i = 0; i <= timeDeltas; i++)
                {
                    // Index i refers to the same display sample in this entry and in the primary
                    // scratch arrays.
                    var sampleTimestamp = cachedParam.DataResultTimestamps[i];

                    // If not measured from cursor, then we want to calculate this time deltas relative to the start of their sessions and lap
                    // If measured from the cursor, we need to know what our cursor timestamp is currently too

                    if (fromCursor && (sampleTimestamp < cursorPosition || sampleTimestamp > cursorLap.EndTime))
                    {
                        // Samples outside the cursor's range are blanked with None status rather
                        // than Insufficient.
                        cachedParam.DataResultScaledMaxs[i] = double.NaN;
                        cachedParam.DataResultScaledMins[i] = double.NaN;
                        cachedParam.DataResultSampleStatus[i] = DataStatusType.None;
                        continue;
                    }

                    var primarySessionLap = session.GetLapUnderPoint(sampleTimestamp);
                    var secondarySessionLap = GetSecondarySessionLap(secondarySession, sampleTimestamp);

                    // Samples skipped here keep whatever values the entry already held at this
                    // index.
                    if (primarySessionLap == null || secondarySessionLap == null)
                    {
                        continue; // No associated lap with this timestamp in this session, or the session has been disabled.
                    }

                    var primarySessionLapLength = this.genericXAxisAssistant.GetLapLength(session, primarySessionLap);
                    var secondarySessionLapStartTime = secondarySessionLap.StartTime;
                    var secondarySessionLapLength = this.genericXAxisAssistant.GetLapLength(secondarySession, secondarySessionLap);

                    var percentageDiff = this.autoFitHelper.CalculatePercentageDifference(primarySessionLapLength, secondarySessionLapLength);
                    // Auto-fit applies only in lap compare mode with AutoFitLaps on and the
                    // lap-length difference within AutoFitLimit in either direction; for example,
                    // a difference of -3 with a limit of 5 enables it.
                    var enableAutoFit = secondarySession.SessionCompareMode.IsLapMode() &&
                                        secondarySession.AutoFitLaps &&
                                        Math.Abs(percentageDiff) <= secondarySession.AutoFitLimit;

                    var sampleTime = this.primarySessionDeltaTimes[i];
                    var relativeToCursorDistanceInMs = this.primarySessionDistances[i];

                    // Apply any cursor point delta information to the time distance point, if it's available in this cacheItem
                    relativeToCursorDistanceInMs += secondarySessionOffsetInMs;

                    if (enableAutoFit)
                    {
                        relativeToCursorDistanceInMs = this.autoFitHelper.AutoFitValue(relativeToCursorDistanceInMs, primarySessionLapLength, secondarySessionLapLength);
                    }

                    // 3. Actually add time delta difference to start time
                    var convertedDistanceToTimeInNs = this.genericXAxisAssistant.GetTimeFromRelativeDistance(secondarySession, relativeToCursorDistanceInMs, secondarySessionLapStartTime);
                    // A zero result is taken to mean no time was found for that distance, so the
                    // sample is blanked.
                    if (convertedDistanceToTimeInNs == 0)
                    {
                        cachedParam.DataResultScaledMaxs[i] = double.NaN;
                        cachedParam.DataResultScaledMins[i] = double.NaN;
                        cachedParam.DataResultSampleStatus[i] = DataStatusType.None;
                        continue;
                    }

                    // 4. Next, subtract the the distance between the start of the lap and the time that we want to acquire the value from in this session
                    var normalised = convertedDistanceToTimeInNs - secondarySessionLapStartTime - sampleTime - secondarySession.ManualOffset.Time;

                    if (fromCursor)
                    {
                        // In cursor mode the secondary session's own time into the lap at the
                        // cursor's axis position is also removed, so the result is relative to the
                        // cursor in both sessions.
                        var cursorTimeInNs = this.genericXAxisAssistant.GetTimeFromRelativeDistance(secondarySession, timeDiffOffsetInMs, secondarySessionLapStartTime);
                        var cursorTimeRelativeToSessionAndLap = cursorTimeInNs - secondarySessionLapStartTime;
                        normalised -= cursorTimeRelativeToSessionAndLap;
                    }

                    // Example: a converted time of 12,500,000,000, a lap start of 10,000,000,000,
                    // a sampleTime of 2,000,000,000, a zero manual offset and no cursor step leave
                    // 500,000,000 ns, which becomes 0.5 seconds.
                    var normalized = normalised / NsToSecondDivider;

                    // Set min and max to the normalised difference
                    cachedParam.DataResultScaledMaxs[i] = normalized;
                    cachedParam.DataResultScaledMins[i] = normalized;
                    cachedParam.DataResultSampleStatus[i] = DataStatusType.OK;
                }

                // Everything after the last primary index written becomes NaN with Insufficient
                // status.
                ClearRemainingParameterValues(timeDeltas + 1, cachedParam);
            }
        }

        /// <summary>
        /// Does nothing when startIndex is at or past ValidDataLength; entries that are not
        /// time-delta parameters only get their status reset and keep their values.
        /// </summary>
        private static void ClearRemainingParameterValues(int startIndex, ParameterBoxedDataForCache parameterBoxedDataForCache)
        {
            for (var i = startIndex; i < parameterBoxedDataForCache.ValidDataLength; i++)
            {
                // To bypass interpolation here, clear DataResult object to all NaNs.
                if (parameterBoxedDataForCache.IsTimeDeltaParameter)
                {
                    parameterBoxedDataForCache.DataResultScaledMins[i] = double.NaN;
                    parameterBoxedDataForCache.DataResultScaledMaxs[i] = double.NaN;
                }
                parameterBoxedDataForCache.DataResultSampleStatus[i] = DataStatusType.Insufficient;
            }
        }

        public void UpdateDefaultDataResults(ParameterBoxedDataForCache paramCacheItem, int dataResultLength)
        {
            // dataResultLength must not exceed the length of either array, or Array.Copy throws.
            Array.Copy(this.defaultDataStatus, paramCacheItem.DataResultSampleStatus, dataResultLength);
        }

        /// <summary>
        /// Takes the first matching entry in dictionary enumeration order; if none matches, the
        /// previously chosen entry is left in place.
        /// </summary>
        private bool AssignPrimarySessionTDiffParameter()
        {
            var foundPrimaryParameter = false;
            foreach (var cachedParam in this.parametersCache.Values)
            {
                if (!cachedParam.IsPrimarySessionParameter || !cachedParam.IsTimeDeltaParameter) continue;

                this.tempBoxedDataForCache = cachedParam;
                foundPrimaryParameter = true;
                break;
            }

            return foundPrimaryParameter;
        }

        /// <summary>
        /// Whole-session mode uses the lap under the timestamp, and lap mode always uses the
        /// configured compare lap whatever the timestamp. Any other mode returns null, so the
        /// sample is skipped.
        /// </summary>
        private static ILap GetSecondarySessionLap(ICompositeSessionController secondarySession, long timestamp)
        {
            ILap secondarySessionLap = null;
            if (secondarySession.SessionCompareMode.IsWholeSessionMode())
            {
                secondarySessionLap = secondarySession.GetLapUnderPoint(timestamp);
            }
            else if (secondarySession.SessionCompareMode.IsLapMode())
            {
                secondarySessionLap = secondarySession.GetLap(secondarySession.CompareLapId, secondarySession.CompareLapSessionKey);
            }

            return secondarySessionLap;
        }
        #endregion
    }
}
