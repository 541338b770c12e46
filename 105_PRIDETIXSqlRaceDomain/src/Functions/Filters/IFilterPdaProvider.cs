/*
 * Builds a filter ParameterDataAccessBase for a session parameter from its
 * ParsedFilterParameterIdentifier.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Filters;

internal interface IFilterPdaProvider
{
    ParameterDataAccessBase CreateFilterPda(Session activeSession, ParameterBase parameterInSession, PRIDETIX.SqlRace.Domain.Parameters.ParsedFilterParameterIdentifier parsedParameterIdentifier);
}
