/*
 * Returns the file path string for a given IFunctionDefinition.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IXfnFunctionDefinitionPathProvider
{
    string GetFilePathFor(IFunctionDefinition functionDef);
}
