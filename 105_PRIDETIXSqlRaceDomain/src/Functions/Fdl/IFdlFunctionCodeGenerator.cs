/*
 * Turns FDL function source text into an FdlFunctionCodeGenerationResult.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    internal interface IFdlFunctionCodeGenerator
    {
        FdlFunctionCodeGenerationResult GenerateFunctionCode(string functionCode);
    }
}
