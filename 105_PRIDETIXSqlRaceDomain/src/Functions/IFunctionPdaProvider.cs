/*
 * Session-specific factory for parameter data access objects around function parameters. It is
 * configured with a session and performance counters, and it creates plain PDAs, filter PDAs and
 * internal proxies. It also builds source data contexts for immediate instantaneous, in-memory and
 * stored functions. It can invalidate or recreate the data access for a single parameter.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Parameters;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionPdaProvider : ISessionSpecific
    {
        /// <summary>
        /// Takes the concrete Session rather than ISession, together with the PDA and execution
        /// timing counters.
        /// </summary>
        void Configure(Session session, PdaCounters counters, PdaExecutionTimingsCountersBase executionTimingsCounters);
        ParameterDataAccessBase CreateFilterPda(ParameterBase parameter, ParsedFilterParameterIdentifier parsedFilterParameterIdentifier);
        IFunctionParameterInternal CreateInternalProxy(IFunctionParameter functionParameter);

        /// <summary>
        /// When no trend statistic is given, trendStatisticOption defaults to StatisticOption.None.
        /// </summary>
        ParameterDataAccessBase CreatePda(FunctionParameter functionParameter
            , StatisticOption trendStatisticOption = StatisticOption.None);
        
        ImmediateInstantaneousFunctionSourceDataContext CreateSourceDataContextForImmediateInstantaneousFunction(string functionParameterId, IFunctionObject function);

        SourceDataContext CreateSourceDataContextForInMemoryFunction(IFunctionParameter functionParameter
            , IFunctionObject function);
        
        /// <summary>
        /// Needs the separate functions session as well as the stored output parameter and the
        /// function.
        /// </summary>
        SourceDataContext CreateSourceDataContextForStoredFunctionOutputParameter(ChannelBasedParameter functionOutputParameter
            , Session functionsSession, IFunctionObject function);

        /// <summary>
        /// Both InvalidateDataAccess and RecreateDataAccess act on one function parameter at a
        /// time.
        /// </summary>
        void InvalidateDataAccess(IFunctionParameter functionParameter);
        
        void RecreateDataAccess(IFunctionParameter functionParameter);
    }
}
