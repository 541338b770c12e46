/*
 * Fetches statistics from the session StartTime for a duration of EndTime minus StartTime, e.g.
 * start 1,000 and end 5,000 give 4,000. The timestamp argument is ignored, and subclasses choose
 * which statistic to request and read.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal abstract class SessionStatisticsProcessor
		: SessionBasedProcessor
	{
		protected override double SessionExecute(IExecutionContext executionContext, long timestamp, bool weightStatistics)
		{
			var statistics = ParameterDataAccess.GetDataStatistics(
				executionContext.Session.StartTime,
				executionContext.Session.EndTime - executionContext.Session.StartTime,
				weightStatistics,
				StatisticOption);
			return GetStatisticsValue(statistics);
		}

		protected abstract StatisticOption StatisticOption { get; }

		protected abstract double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics);
	}
}
