/*
 * Wraps an x-axis mapping instance and the axis adapter it returns. It converts between timestamps
 * and generic axis values, both into the lap and into the session, and scales values to nano-units
 * by NanosecondsPerSecond. Lap-relative calls go through the adapter, while session and inverse
 * calls go through the mapping. Both are replaced together by UpdateInstance, so they stay paired.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;

namespace ZenteRix.Plugins.WaveformDisplay.Models.XAxis
{
    internal sealed class GenericXAxisAssistant : IGenericXAxisAssistant
    {
        /// <summary>
        /// Obtained from GetAxis in the constructor and in UpdateInstance, so it is refreshed
        /// whenever the mapping changes.
        /// </summary>
        private IGenericAxisAdapter axisInstance;

        public GenericXAxisAssistant(IXAxisMappingInstance xAxisMappingInstance)
        {
            this.MappingInstance = xAxisMappingInstance;
            this.axisInstance = xAxisMappingInstance.GetAxis();
        }

        public IXAxisMappingInstance MappingInstance { get; private set; }

        public double GetAxisValueIntoLapAtTimestamp(long timestamp)
        {
            return axisInstance.GetValueIntoLapOf(timestamp);
        }

        public double GetLapLength(ICompositeSessionController session, ILap lap)
        {
            return MappingInstance.GetLapLength(session, lap);
        }
		
        /// <summary>
        /// Converts a relative distance into a timestamp by calculating forward from lastStartTime.
        /// </summary>
        public long GetTimeFromRelativeDistance(ICompositeSessionController compositeSession, double relativeDistance, long lastStartTime)
        {
            return MappingInstance.CalculateTimeFromValue(compositeSession, lastStartTime, PanningDirection.Forward, relativeDistance);
        }

        public void UpdateInstance(IXAxisMappingInstance xAxisMappingInstance)
        {
            this.MappingInstance = xAxisMappingInstance;
            this.axisInstance = xAxisMappingInstance.GetAxis();
        }

        /// <summary>
        /// Multiplies by NanosecondsPerSecond and drops any fraction on the cast to long, so
        /// results are truncated toward zero.
        /// </summary>
        public long GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(ICompositeSessionController session, long timestamp)
        {
            return ((long)(MappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, timestamp) * Convert.ToDouble(Constants.NanosecondsPerSecond)));
        }

        /// <summary>
        /// Uses the mapping's session-less overload. The result is negative when endPoint maps to a
        /// lower axis value than startPoint.
        /// </summary>
        public double GetAbsoluteAxisRangeValue(long startPoint, long endPoint)
        {
            double axisValueAtStart = MappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(startPoint);
            double axisValueAtEnd = MappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(endPoint);

            return axisValueAtEnd - axisValueAtStart;
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController session, long timestamp)
        {
            return MappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, timestamp);
        }

        /// <summary>
        /// Lap-relative nano-unit counterpart of GetAxisValueIntoLapAtTimestamp, truncated toward
        /// zero in the same way.
        /// </summary>
        public long GetAxisNanoValueIntoLapAtTimestamp(long timestamp)
        {
            return (long)(axisInstance.GetValueIntoLapOf(timestamp) * Convert.ToDouble(Constants.NanosecondsPerSecond));
        }

        /// <summary>
        /// Inverse of the absolute-value lookup: converts an axis value measured from session start
        /// into a timestamp.
        /// </summary>
        public long GetTimeFromValueFromSessionStartAtAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue)
        {
            return MappingInstance.CalculateTimeFromAbsoluteValue(session, axisAbsoluteValue);
        }
    }
}
