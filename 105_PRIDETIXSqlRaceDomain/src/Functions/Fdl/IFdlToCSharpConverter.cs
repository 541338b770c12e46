/*
 * Turns a string of FDL source into an FdlFunctionCodeGenerationResult in one call.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl;

internal interface IFdlToCSharpConverter
{
    FdlFunctionCodeGenerationResult GenerateCSharpCodeFrom(string fdlCode);
}
