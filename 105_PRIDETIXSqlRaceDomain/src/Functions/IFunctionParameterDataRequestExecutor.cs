/*
 * Executes a function over a session like IFunctionExecutor does, but additionally takes a
 * RequestType. It returns an IFunctionOutput for the requested time range, direction and sample
 * count.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionParameterDataRequestExecutor
    {
        IFunctionOutput Execute(IFunctionObject function, ISession session, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap, TimeRange timeRange, StepDirection stepDirection, int requestedNumberOfSamples, bool limitByTimeRange, RequestType requestType, IFunctionExecutionToken executionToken);
    }
}
