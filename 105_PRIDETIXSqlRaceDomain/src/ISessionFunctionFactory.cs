/*
 * Builds an ISessionFunction from a function object, an input session with parameter identifiers
 * paired to data accessors, and an output session with its function parameters.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface ISessionFunctionFactory
    {
        ISessionFunction Create(IFunctionObject function,
                                ISession inputSession,
                                IReadOnlyList<KeyValuePair<string, ParameterDataAccessBase>> inputParameterPdaMap,
                                ISession outputSession,
                                IReadOnlyList<FunctionParameter> outputParameters);
    }
}
