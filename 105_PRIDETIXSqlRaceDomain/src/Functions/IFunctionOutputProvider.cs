/*
 * Creates an initialized IFunctionOutput for a function, given a count of results.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionOutputProvider
    {
        IFunctionOutput CreateAndInitializeFor(IFunctionObject function, int resultsCount);
    }
}
