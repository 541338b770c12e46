using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The maximum of a parameter over the whole lap that holds the timestamp.
    /// </summary>
    internal sealed class LapMaxProcessor
        : SingleLapStatisticsProcessor
    {
        protected override StatisticOption StatisticOption => StatisticOption.Max;

        protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
        {
            return parameterDataStatistics.MaximumValue;
        }
    }
}
