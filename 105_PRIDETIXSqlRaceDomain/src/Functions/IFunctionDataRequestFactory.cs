/*
 * Creates a deferred data request for a function from its input session, a map of input parameters
 * to data access objects, a time range, a sample count, a request type, and the output session and
 * output parameters.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionDataRequestFactory
    {
        /// <summary>
        /// Takes a MutableTimeRange, whereas the executor interfaces take TimeRange;
        /// limitByTimeRange and requestedNumberOfSamples are passed together.
        /// </summary>
        IDeferredDataRequest Create(IFunctionObject function, ISession inputSession, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap
            , MutableTimeRange timeRange, int requestedNumberOfSamples, bool limitByTimeRange, RequestType requestType, ISession outputSession, IReadOnlyList<ChannelBasedParameter> outputParameters);
    }
}
