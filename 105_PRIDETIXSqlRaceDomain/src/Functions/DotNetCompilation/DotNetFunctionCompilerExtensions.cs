/*
 * Compiles the source and copies every reported error into the build results. The returned
 * function is null whenever the result carried errors or was the empty one.
 */
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal static class DotNetFunctionCompilerExtensions
    {
        public static IFunction CompileToFunction(this IDotNetFunctionCompiler compiler, string functionCode, FunctionBuildResults buildResults)
        {
            var result = compiler.CompileToFunction(functionCode);

            if (result.Errors != null && result.Errors.Any())
            {
                foreach (var error in result.Errors)
                {
                    buildResults.Errors.Add(error);
                }
            }

            return result.FunctionImplementation;
        }
    }
}
