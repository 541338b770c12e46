/*
 * Declares a factory that builds a ParameterDataAccessBase for a parameter from a source data
 * context, a conversion and timing counters. The trend statistic defaults to StatisticOption.None.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

namespace PRIDETIX.SqlRace.Domain.Parameters
{
    internal interface IParameterPdaFactory
    {
        ParameterDataAccessBase CreatePdaForParameter(ParameterBase parameter, ISourceDataContext sourceDataContext, ConversionBase conversion, PdaExecutionTimingsCountersBase selectedPdaExecutionTimingsCounters, StatisticOption trendStatisticOption = StatisticOption.None);
    }
}
