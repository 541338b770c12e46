/*
 * Supplies one lap's statistics straight from the parameter data access for the given lap, leaving
 * the session argument unused.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal abstract class SingleLapStatisticsProcessor
		: LapStatisticsProcessor
	{
		protected override IParameterDataStatistics GetStatistic(ISession session, Lap lap, bool weightStatistics)
		{
			return ParameterDataAccess.GetLapStatistics(lap, weightStatistics, StatisticOption);
		}
	}
}
