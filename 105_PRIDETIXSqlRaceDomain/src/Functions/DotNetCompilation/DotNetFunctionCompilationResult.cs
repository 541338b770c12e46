/*
 * Result of compiling a function. It holds either a function instance or a list of errors, and the
 * other property stays null.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal sealed class DotNetFunctionCompilationResult : IDotNetFunctionCompilationResult
    {
        public DotNetFunctionCompilationResult(IFunction functionImplementation)
        {
            this.FunctionImplementation = functionImplementation;
        }

        public DotNetFunctionCompilationResult(IReadOnlyList<DotNetCompilationError> errors)
        {
            this.Errors = errors;
        }

        //Singleton
        public static readonly DotNetFunctionCompilationResult Empty =
            new DotNetFunctionCompilationResult(new List<DotNetCompilationError>(0));

        /// <summary>
        /// Null when the result was built from a function. The shared Empty instance has zero
        /// errors and a null function.
        /// </summary>
        public IReadOnlyList<DotNetCompilationError> Errors { get; }

        public IFunction FunctionImplementation { get; }
    }
}
