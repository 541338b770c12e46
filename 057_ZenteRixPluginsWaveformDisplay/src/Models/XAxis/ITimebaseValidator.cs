using System;
using SELNEVO.Core;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;

namespace ZenteRix.Plugins.WaveformDisplay.Models.XAxis
{
    /// <summary>
    /// Provides the defition of requirements to validate visible data within a session.
    /// This acts as a basic data provider service.
    /// Once the data has been validated and requested for its test run it produces a snapshot of the current timebase.
    /// </summary>
    internal interface ITimebaseValidator
    {
        /// <summary>
        /// Raised with the new throttle interval for data requests.
        /// </summary>
        event EventHandler<int> UpdateDataRequestThrottleInterval;

        void ClearCircuitStripeData();

         CompositeSessionKey CompositeSessionKey { get; }
         long DisplayedEndNanoValue { get; }
         long DisplayedRangeNanoValue { get; }
         /// <summary>
         /// Sample interval equals the displayed range divided by the sample count.
         /// </summary>
         int DisplayedSampleCount { get; }
         long DisplayedSampleIntervalNanoValue { get; }
         double DisplayedSampleIntervalValue { get; }
         long CursorPosition { get; }
         long DisplayedStartNanoValue { get; }
         long LeftToRightTimebaseStartTime { get; }
         /// <summary>
         /// The extended start and end widen the visible range so data just outside it is also
         /// requested.
         /// </summary>
         long ExtendedEndTime { get; }
         long ExtendedStartTime { get; }

         /// <summary>
         /// This is used when either comparing laps or when in drawing mode to zoom in on a vehicle.
         /// </summary>
         ValidatedRequestData LeftToRightRequestData { get; }

         ValidatedRequestData RequestData { get; }

         /// <summary>
         /// Recalculates the stripe positions after the axis mode or live state changes.
         /// </summary>
         void RefreshCircuitStripeOffsets(bool inTimeMode, ICompositeSessionController session, bool isLive);

         /// <summary>
         /// timebaseWrapped marks a range that crosses a lap boundary.
         /// </summary>
         void SetLeftToRightOverlayLapDataRequest(long startNanoValue, long startTime, long endTime, bool inTimeMode, bool timebaseWrapped);

         IList<SectorMarker> Sectors { get; set; }
         bool ShowCircuitStripe { get; set; }
         /// <summary>
         /// The validated data must not be used until this is true.
         /// </summary>
         bool TimebaseIsValid { get; }
        
         void SetTimebaseIsValid(bool isValid);

         /// <summary>
         /// forceReSync makes it validate again even when nothing seems to have changed.
         /// </summary>
         void ValidateTimebase(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController,
             IDisplayCache displayCache, bool isComputingTimeDelta, int throttleDataRequestsCurrentInterval,
             bool inGenericXAxisMode, int sampleCount, bool forceReSync);

        /// <summary>
        /// Same as above, with an explicit start and end plus lap and zoom distances for left to
        /// right mode.
        /// </summary>
        void ValidateTimebase(ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController compositeSessionController, IDisplayCache displayCache, bool isComputingTimeDelta,
            int throttleDataRequestsCurrentInterval, bool inGenericXAxisMode, long startTime,
            long endTime, int sampleCount, bool forceReSync, bool isLeftToRight, double lapDistance,
            double zoomDistanceRange);
    }
}
