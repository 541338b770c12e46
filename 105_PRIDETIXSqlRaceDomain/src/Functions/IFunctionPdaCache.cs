/*
 * Looks up a parameter data access object by function name, returning a bool with the result in an
 * out parameter.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionPdaCache
    {
        bool TryGetPdaFor(string functionName, out IParameterDataAccess pda);
    }
}
