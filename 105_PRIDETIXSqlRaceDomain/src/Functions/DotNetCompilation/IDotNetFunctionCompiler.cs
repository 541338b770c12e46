/*
 * Turns a function code string into a compilation result, returned as the concrete
 * DotNetFunctionCompilationResult type rather than an interface.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal interface IDotNetFunctionCompiler
    {
        DotNetFunctionCompilationResult CompileToFunction(string functionCode);
    }
}
