/*
 * Creates a deferred data requester for a function, bound to the input and output sessions, the
 * input parameter map and the output parameters. Unlike the request factory, it takes no time
 * range and no sample count.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionDataRequesterFactory
    {
        IDeferredDataRequester Create(IFunctionObject function, ISession inputSession, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap
            , ISession outputSession, IReadOnlyList<ChannelBasedParameter> outputParameters);
    }
}
