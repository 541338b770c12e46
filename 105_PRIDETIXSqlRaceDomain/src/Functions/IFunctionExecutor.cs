/*
 * Executes a function object over a session for a time range and step direction, using a map of
 * input parameters to data access objects. The result is an IFunctionOutput, and the call runs
 * under an execution token.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionExecutor
    {
        /// <summary>
        /// The returned IFunctionOutput implements IDisposable.
        /// </summary>
        IFunctionOutput Execute(IFunctionObject function, ISession session, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap, TimeRange timeRange, StepDirection stepDirection, int requestedNumberOfSamples, bool limitByTimeRange, IFunctionExecutionToken executionToken);
    }
}
