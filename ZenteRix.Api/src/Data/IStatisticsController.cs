using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// Keeps the statistics of registered parameters up to date; each parameter controller is told through its
    /// StatisticDataRequestComplete event.
    /// </summary>
    public interface IStatisticsController
    {
        /// <summary>
        /// Whether the statistics need refreshing (a parameter was registered or the range moved).
        /// </summary>
        bool ShouldUpdate { get; set; }

        void RegisterForStatistics(IList<IParameterController> parameterControllers, StatisticLevel statisticLevel);

        void UnregisterFromStatistics(IParameterController parameterController, StatisticLevel statisticLevel);

        void RefreshDataStatistics(ICompositeSessionController compositeSessionController, IDataRange dataRange,
            IEnumerable<IParameterSetController> parameterSetControllers, bool isLive);
    }
}
