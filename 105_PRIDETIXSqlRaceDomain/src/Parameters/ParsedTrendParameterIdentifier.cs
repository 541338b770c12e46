/*
 * The parsed form for an identifier ending in a statistic name; it keeps that StatisticOption
 * alongside the name and the optional app name.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Parameters
{
	internal class ParsedTrendParameterIdentifier : ParsedParameterIdentifier
	{
		public ParsedTrendParameterIdentifier(string parameterName, string appName, StatisticOption statistic) : base(parameterName, appName)
		{
			this.Statistic = statistic;
		}

		public StatisticOption Statistic { get; }
	}
}
