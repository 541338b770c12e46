/*
 * Returns the parameter's mean over the whole session by requesting the Mean statistic and reading
 * MeanValue from the returned statistics.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SessionMeanProcessor
		: SessionStatisticsProcessor
	{
		protected override StatisticOption StatisticOption => StatisticOption.Mean;

		protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
		{
			return parameterDataStatistics.MeanValue;
		}
	}
}
