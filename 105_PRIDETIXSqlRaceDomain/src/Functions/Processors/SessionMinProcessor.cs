/*
 * Returns the parameter's minimum over the whole session, asking only for the Min statistic and
 * taking MinimumValue from the result.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SessionMinProcessor
		: SessionStatisticsProcessor
	{
		protected override StatisticOption StatisticOption => StatisticOption.Min;

		protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
		{
			return parameterDataStatistics.MinimumValue;
		}
	}
}
