/*
 * Declares a cache of per-parameter sample data and boxed event data for composite sessions. Data
 * enters through the UpdateCacheWith methods: one takes plain data results, and three take EOS
 * statistics for a compare lap, a generic x-axis range or a time range. GetTimebaseDataForDisplay
 * then works with a caller-supplied IDisplayedAxisAndParameterData. Point queries look up values
 * and earlier samples by parameter instance identifier. ClearSessionParameterData works per
 * session key and RemoveParameterFromCache works per parameter instance, while ClearCache and
 * DropCache take no arguments. The time-delta processor is exposed alongside.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache
{
    /// <summary>
    /// Provides the definition of a class used to handle the caching of sample data
    /// This is used to optimise part of the graph drawing process. Where we need additional functionality we can split the logic into separate models
    /// The ITimeDeltaProcessor and IDisplayedAxisAndParameterData are related services which are used to deal with event time deltas and provide a viewpoint known as the boxed data
    /// </summary>
    internal interface IDisplayCache
    {
        ITimeDeltaProcessor TimeDeltaProcessor { get; }

        /// <summary>
        /// Raw session events arrive as a read-only list, and the flag marks whether they belong to
        /// the overlay lap.
        /// </summary>
        void BuildBoxedEventData(ICompositeSessionController session, bool inGenericXAxisMode, IReadOnlyList<SessionEventItem> rawSessionEventData, bool isOverlayLapEventData);

        void ClearCache();
        
        void ClearSessionParameterData(CompositeSessionKey sessionKey);

        void DropCache();

        /// <summary>
        /// The marker position is an x-axis nano value, read as generic x-axis or time according to
        /// inGenericXAxisMode.
        /// </summary>
        List<EventTooltipData> GetEventsForEventMarkerBlob(
            ICompositeSessionContainerController compositeSessionContainerController,
            bool inGenericXAxisMode, long markerAxisNanoValue);

        /// <summary>
        /// Returns nothing, so any output goes through the boxedDisplayData argument owned by the
        /// caller. Overlay mode, left-to-right drawing, session count and gap percentage are passed
        /// in as inputs.
        /// </summary>
        void GetTimebaseDataForDisplay(
            ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController session,
            bool inGenericXAxisMode,
            bool inOverlayMode,
            IDisplayedAxisAndParameterData boxedDisplayData, IParameterSetProvider paramSetProvider,
            int compositeSessionCount,
            bool leftToRight,
            int gapPercentage);

        /// <summary>
        /// Looks up one parameter instance at the cursor's x-axis nano position, with SampleMode
        /// and the auto-panning flag passed through.
        /// </summary>
        ParameterValue GetValueAtXAxisNanoValueForParameter(long cursorAxisNanoValue, Guid parameterInstanceIdentifier,
            SampleMode sampleMode, bool sessionIsAutoPanning);

        void ReinitializeEventBoxing();

        void RemoveParameterFromCache(Guid parameterInstanceId);

        /// <summary>
        /// The nullable return covers the case where no sample precedes the timestamp.
        /// </summary>
        long? TimestampOfPreviousSample(Guid parameterInstanceIdentifiers, long timestamp);

        void UpdateCacheWithEosParameterDataForCompareLap(Guid parameterInstanceIdentifier,
            CompositeSessionKey sessionKey,
            IEosStatistic eosStatistics, IDataRange dataRange);

        /// <summary>
        /// Unlike the time-based variant, this one also takes the x-axis mapping and a session
        /// controller to place EOS statistics on a generic x-axis.
        /// </summary>
        void UpdateCacheWithEosParameterDataForGenericXAxisDataRange(Guid parameterInstanceIdentifier,
            CompositeSessionKey sessionKey, IList<IEosStatistic> eosStatistics, IDataRange dataRange,
            IDataRange validDataRange, long offset, IXAxisMappingInstance xAxisMappingInstance, ICompositeSessionController builder);

        void UpdateCacheWithEosParameterDataForTimeBasedDataRange(Guid parameterInstanceIdentifier,
            CompositeSessionKey sessionKey,
            IList<IEosStatistic> eosStatistics, IDataRange displayDataRange, IDataRange validDataRange,
            long offset);
        
        /// <summary>
        /// Returns a bool. The flags mark a time-delta parameter, a primary-session parameter and
        /// left-to-right drawing.
        /// </summary>
        bool UpdateCacheWithParameterData(Guid parameterInstanceIdentifier, CompositeSessionKey sessionKey,
            IDataResult dataResult, IXAxisMappingInstance xAxisMapping, bool inGenericXAxisMode,
            GenericXAxisDataRequest dataRequestGenericXAxisData, bool isTimeDeltaParameter, bool isPrimarySessionParameter,
            bool isDrawLeftToRight, double cursorPercentage);
    }
}
