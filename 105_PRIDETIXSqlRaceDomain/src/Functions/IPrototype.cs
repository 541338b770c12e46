/*
 * Anything identified by a string Identifier; IFunctionsDependencies uses it as the value type of
 * its graph vertices.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IPrototype
    {
        string Identifier { get; }
    }
}
