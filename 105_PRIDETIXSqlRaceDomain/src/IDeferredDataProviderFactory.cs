/*
 * Builds a deferred data provider from a function object, an input session with ordered
 * parameter-to-data-access pairs, an output session and channel-based output parameters.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface IDeferredDataProviderFactory
    {
        IDeferredDataProvider Create(IFunctionObject function, ISession inputSession, IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap, ISession outputSession, IReadOnlyList<ChannelBasedParameter> outputParameters);
    }
}
