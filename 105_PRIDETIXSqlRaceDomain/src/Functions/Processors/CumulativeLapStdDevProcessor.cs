using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The standard deviation of a parameter from the start of the current lap to the timestamp.
    /// </summary>
    internal sealed class CumulativeLapStdDevProcessor
        : CumulativeLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.StandardDeviation;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.StandardDeviation;
        }
    }
}
