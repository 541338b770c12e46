using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The minimum of a parameter over the whole lap that holds the timestamp.
    /// </summary>
    internal sealed class LapMinProcessor
        : SingleLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.Min;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.MinimumValue;
        }
    }
}
