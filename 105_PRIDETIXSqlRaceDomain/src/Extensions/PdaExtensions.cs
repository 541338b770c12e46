/*
 * Builds a string key by joining the connection context key, session key and parameter identifier
 * with no separator.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class PdaExtensions
{
    public static string ContextKey(this ParameterDataAccessBase parameterDataAccess, string parameterIdentifier)
    {
        var session = parameterDataAccess.Session;

        return session.SessionContext.ConnectionContext.GetContextKey() + session.Key + parameterIdentifier;
    }
}
