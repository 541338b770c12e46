using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// A statistic over the part of the lap up to the timestamp being computed.
    /// </summary>
    internal abstract class CumulativeLapStatisticsProcessor
        : LapStatisticsProcessor
    {
        protected override IParameterDataStatistics GetStatistic(ISession session, Lap lap, bool weightStatistics)
        {
            return ParameterDataAccess.GetDataStatistics(lap.StartTime, CurrentTimestamp - lap.StartTime, weightStatistics, StatisticOption);
        }
    }
}
