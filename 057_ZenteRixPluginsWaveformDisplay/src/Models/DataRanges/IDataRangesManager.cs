using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRanges
{
    /// <summary>
    /// Interface representing a manager class responsible for making data range calculations.
    /// Normally this means requesting data range information via fluent api and providing the output a collection of data that will be live monitored.
    /// </summary>
    internal interface IDataRangesManager : IDisposable
    {
        /// <summary>
        /// Bounds of the current left to right timebase, in nanoseconds.
        /// </summary>
        long CurrentLeftToRightTimebaseEnd { get; set; }
        long CurrentLeftToRightTimebaseStart { get; set;  }

        /// <summary>
        /// Clear any pending updates as we will need to start the update sequence from scratch
        /// </summary>
        void ClearPendingUpdates();

        /// <summary>
        /// Retrieves a time range based on left to right mode.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="inGenericXAxisMode"></param>
        /// <param name="start">the start time in nano</param>
        /// <param name="end">the end time in nano</param>
        void GetCurrentLeftToRightTimeRange(ICompositeSessionController session, bool inGenericXAxisMode, out long start, out long end);

        /// <summary>
        /// Processes data range updates for the session
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <param name="inGenericXAxisMode"></param>
        /// <param name="isComputingTimeDelta"></param>
        /// <param name="throttleDataRequestsCurrentInterval"></param>
        /// <param name="sampleCount"></param>
        /// <param name="drawLeftToRight"></param>
        /// <param name="lapDuration"></param>
        /// <param name="lapDistance"></param>
        /// <param name="currentLapStartTime"></param>
        /// <param name="livePrivateTimebaseGenericInterval"></param>
        /// <param name="timebaseIsValid"></param>
        void Update(TimeSpan elapsedTime, bool inGenericXAxisMode, bool isComputingTimeDelta, int throttleDataRequestsCurrentInterval, int sampleCount, bool drawLeftToRight, long lapDuration, long lapDistance, long? currentLapStartTime, double livePrivateTimebaseGenericInterval, out bool timebaseIsValid);

        /// <summary>
        /// Updated the data range for the time instance, pushing the received information to the live monitor instance
        /// </summary>
        /// <param name="compositeSessionContainerController"></param>
        /// <param name="session"></param>
        /// <param name="isLive"></param>
        /// <param name="livePrivateTimebaseInterval"></param>
        void UpdateDataRange(ICompositeSessionContainerController compositeSessionContainerController,ICompositeSessionController session, bool isLive, long livePrivateTimebaseInterval);
    }
}
