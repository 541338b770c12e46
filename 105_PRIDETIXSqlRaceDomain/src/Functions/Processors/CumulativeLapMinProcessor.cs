using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The minimum of a parameter from the start of the current lap to the timestamp.
    /// </summary>
    internal sealed class CumulativeLapMinProcessor
        : CumulativeLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.Min;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.MinimumValue;
        }
    }
}
