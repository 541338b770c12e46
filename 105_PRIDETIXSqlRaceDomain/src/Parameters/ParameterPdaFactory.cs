/*
 * Builds a parameter data access object for a parameter in one session. A requested trend
 * statistic gives the trend kind. With no trend, the counting kind is used when metrics are
 * enabled, and the plain kind when they are not. Every object created shares the session, the
 * value object pool and the sample array factory held by this factory.
 */
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;

namespace PRIDETIX.SqlRace.Domain.Parameters
{
	internal sealed class ParameterPdaFactory : IParameterPdaFactory
	{
		private readonly Session activeSession;
		private readonly IMetricsService2 metricsService;
		private readonly IParameterValueObjectPool parameterValueObjectPool;
		private readonly PdaCounters pdaCounters;
		private readonly ISampleArrayFactory sampleArrayFactory;

		public ParameterPdaFactory(Session session, IParameterValueObjectPool parameterValueObjectPool, IMetricsService2 metricsService, ISampleArrayFactory sampleArrayFactory, PdaCounters pdaCounters)
		{
			activeSession = session;
			this.parameterValueObjectPool = parameterValueObjectPool;
			this.metricsService = metricsService;
			this.sampleArrayFactory = sampleArrayFactory;
			this.pdaCounters = pdaCounters;
		}

		public ParameterDataAccessBase CreatePdaForParameter(ParameterBase parameter, ISourceDataContext sourceDataContext, ConversionBase conversion, PdaExecutionTimingsCountersBase selectedPdaExecutionTimingsCounters, StatisticOption trendStatisticOption = StatisticOption.None)
		{
			ParameterDataAccess pda;

			// A trend statistic option takes precedence: a counting access object is built only
			// when metrics are enabled and no trend is asked for.
			if (metricsService.MetricsEnabled && trendStatisticOption == StatisticOption.None)
			{
				pda = new PerformanceCountingPda(parameter, conversion, sourceDataContext, pdaCounters, selectedPdaExecutionTimingsCounters, activeSession, parameterValueObjectPool, sampleArrayFactory);
			}
			else if (trendStatisticOption != StatisticOption.None)
			{
				pda = new TrendParameterDataAccess(parameter, conversion, sourceDataContext, activeSession, parameterValueObjectPool, trendStatisticOption, sampleArrayFactory);
			}
			else
			{
				pda = new ParameterDataAccess(parameter, conversion, sourceDataContext, activeSession, parameterValueObjectPool, sampleArrayFactory);
			}

			// The creation counter is bumped for all three kinds, whether or not metrics are
			// enabled.
			this.pdaCounters.PdaCreatePdaCalls.Increment();

			// Whatever kind was built, the error definition that the session holds for the
			// parameter's identifier is attached before the object is returned.
			pda.AssignErrorDefinition(activeSession.GetErrorDefinitionForParameter(parameter.Identifier));

			return pda;
		}
	}
}
