using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The mean of a parameter over the whole lap that holds the timestamp.
    /// </summary>
    internal sealed class LapMeanProcessor
        : SingleLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.Mean;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.MeanValue;
        }
    }
}
