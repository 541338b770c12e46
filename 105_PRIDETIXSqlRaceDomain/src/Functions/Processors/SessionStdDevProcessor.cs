/*
 * Returns the parameter's standard deviation over the whole session by requesting that statistic
 * alone and reading StandardDeviation from the result.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SessionStdDevProcessor
		: SessionStatisticsProcessor
	{
		protected override StatisticOption StatisticOption => StatisticOption.StandardDeviation;

		protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
		{
			return parameterDataStatistics.StandardDeviation;
		}
	}
}
