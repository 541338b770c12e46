/*
 * Returns the maximum of the parameter over the whole session, requesting only the Max statistic
 * and reading MaximumValue from the result.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SessionMaxProcessor
		: SessionStatisticsProcessor
	{
		protected override StatisticOption StatisticOption => StatisticOption.Max;

		protected override double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics)
		{
			return parameterDataStatistics.MaximumValue;
		}
	}
}
