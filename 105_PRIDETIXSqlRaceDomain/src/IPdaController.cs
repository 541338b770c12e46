/*
 * Internal factory for ParameterDataAccessBase objects tied to one session. ConfigureSession
 * supplies the session and its performance counters. CreatePda builds an accessor from a parameter
 * object or an identifier, optionally restricted to given channel ids or with a trend statistic.
 * Two members act on accessors for a function parameter, one invalidating requested data and one
 * recreating source data contexts.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface IPdaController : ISessionSpecific, IDisposable
    {
        void ConfigureSession(Session session, 
                              PdaCounters pdaCounters, 
                              PdaExecutionTimingsCountersBase pdaExecutionTimingsCounters,
                              PdaExecutionTimingsCountersBase virtualPdaExecutionTimingsCounters);

        /// <summary>
        /// The trend statistic defaults to StatisticOption.None.
        /// </summary>
        ParameterDataAccessBase CreatePda(ParameterBase parameter, 
                                          StatisticOption trendStatisticOption = StatisticOption.None);

        ParameterDataAccessBase CreatePda(Parameter parameter, 
                                          IReadOnlyList<uint> channelIds);

        ParameterDataAccessBase CreatePda(string parameterIdentifier);

        ParameterDataAccessBase CreatePda(string parameterIdentifier, 
                                          IReadOnlyList<uint> channelIds);

        void InvalidateAllPreviouslyRequestedDataFor(IFunctionParameter functionParameter);

        void RecreateSourceDataContextsInAllPdasFor(IFunctionParameter functionParameter);
    }
}
