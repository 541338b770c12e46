using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Names the statistic level whose statistics changed.
    /// </summary>
    public sealed class StatisticLevelEventArgs : EventArgs
    {
        public StatisticLevelEventArgs(StatisticLevel statisticLevel)
        {
            StatisticLevel = statisticLevel;
        }

        public StatisticLevel StatisticLevel { get; }
    }
}
