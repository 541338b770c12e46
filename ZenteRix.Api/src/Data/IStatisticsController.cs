using System;
using System.Collections.Generic;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Keeps the statistics of registered parameters up to date; each parameter controller is told through its
    /// StatisticDataRequestComplete event.
    /// </summary>
    public interface IStatisticsController : IDisposable
    {
        /// <summary>
        /// Whether the statistics need refreshing (a parameter was registered or the range moved).
        /// </summary>
        bool ShouldUpdate { get; set; }

        void RegisterForStatistics(IEnumerable<IParameterController> parameterControllers, StatisticLevel statisticLevel);

        void UnregisterFromStatistics(IParameterController parameterController, StatisticLevel statisticLevel);

        void UnregisterFromStatistics(IEnumerable<IParameterController> parameterControllers, StatisticLevel statisticLevel);

        void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IDataRange dataRange,
            IEnumerable<IParameterSetController> parameterSetControllers, bool isLive);

        /// <summary>
        /// Reads, for each statistic level registered, the statistics of the registered parameter controllers of the
        /// sets over the level's range in the composite session (the session, the lap under the cursor, the displayed
        /// timebase, the reference cursor's range); each controller keeps them in its Statistics and raises
        /// StatisticValuesChanged, then <see cref="StatisticsRequestCompleted"/> is raised. The x-axis mapping is given
        /// in generic x-axis mode (null: time). A live session, forceRecalc or a newly loaded session read again even
        /// when nothing else changed.
        /// </summary>
        void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance,
            IEnumerable<IParameterSetController> parameterSetControllers, bool isLive = false, bool forceRecalc = false, bool isSessionLoaded = false);

        /// <summary>
        /// The same, for one parameter set.
        /// </summary>
        void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IXAxisMappingInstance xAxisMappingInstance,
            IParameterSetController parameterSetController, bool isLive);

        /// <summary>
        /// Forgets the statistics read for the sets' parameter controllers, so that the next refresh reads them again.
        /// </summary>
        void ClearStatisticsRanges(IEnumerable<IParameterSetController> parameterSetControllers);

        /// <summary>
        /// The primary session's displayed timebase: the range of the Display level.
        /// </summary>
        void UpdatePrimarySessionTimebase(IDataRange timebase);

        /// <summary>
        /// Reads the statistics of each lap's parameter sets; each parameter controller gets its lap's through
        /// StatisticDataRequestComplete, then <see cref="StatisticsRequestCompleted"/> is raised.
        /// </summary>
        void RefreshDataStatistics(ICompositeSessionController compositeSessionController,
            IDictionary<ILap, IEnumerable<IParameterSetController>> parameterSetControllersByLap);

        /// <summary>
        /// Reads each lap's end-of-straight values of the parameters: their values where the reference parameter, mapped
        /// on the x-axis, reaches the end of the straight between <paramref name="low"/> and <paramref name="high"/> (0 and 0:
        /// the whole lap); each parameter controller gets its values through EosStatisticRequestComplete, then
        /// <see cref="EosStatisticsRequestCompleted"/> is raised.
        /// </summary>
        void RefreshEosStatistics(ICompositeSessionController compositeSessionController,
            IParameterSetController referenceParameterSetController, IXAxisMappingInstance xAxisMappingInstance,
            bool coalesceSequentialDUs, IDictionary<ILap, IEnumerable<IParameterController>> parameterControllersByLap,
            double low, double high);

        event EventHandler StatisticsRequestCompleted;

        event EventHandler EosStatisticsRequestCompleted;
    }
}
