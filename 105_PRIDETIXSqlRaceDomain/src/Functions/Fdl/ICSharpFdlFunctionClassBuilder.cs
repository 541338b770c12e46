/*
 * Wraps FDL code that has already been converted to C# into complete class source, given counts of
 * local variables and local array variables.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    internal interface ICSharpFdlFunctionClassBuilder
    {
        string BuildCSharpFdlFunctionClass(string fdlCodeConvertedToCSharp, int numLocalVariables, int numLocalArrayVariables);
    }
}
