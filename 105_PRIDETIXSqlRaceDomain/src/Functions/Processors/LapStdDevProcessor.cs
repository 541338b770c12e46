using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The standard deviation of a parameter over the whole lap that holds the timestamp.
    /// </summary>
    internal sealed class LapStdDevProcessor
        : SingleLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.StandardDeviation;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.StandardDeviation;
        }
    }
}
