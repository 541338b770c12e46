using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The mean of a parameter from the start of the current lap to the timestamp.
    /// </summary>
    internal sealed class CumulativeLapMeanProcessor
        : CumulativeLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.Mean;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.MeanValue;
        }
    }
}
