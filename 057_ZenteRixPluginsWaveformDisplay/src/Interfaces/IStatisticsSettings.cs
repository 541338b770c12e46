/*
 * Statistics settings: the session container they apply to, a show flag, and an on/off query per
 * level and option.
 */
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IStatisticsSettings
    {
        ICompositeSessionContainerController CompositeSessionContainerController { get; }
        bool ShowStatistics { get; }

        bool GetStatisticStateForLevel(StatisticLevel statisticLevel, StatisticOption statistic);
        /// <summary>
        /// As a dictionary, it holds at most one option per statistic level.
        /// </summary>
        IDictionary<StatisticLevel, StatisticOption> GetCurrentStatisticLevelOptionSelections();
    }
}
