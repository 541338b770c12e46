using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The maximum of a parameter from the start of the current lap to the timestamp.
    /// </summary>
    internal sealed class CumulativeLapMaxProcessor
        : CumulativeLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.Max;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.MaximumValue;
        }
    }
}
