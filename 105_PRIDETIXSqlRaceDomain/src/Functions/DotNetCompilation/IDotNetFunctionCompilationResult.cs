/*
 * Exposes the outcome of a compilation: a read-only list of compilation errors alongside the
 * function implementation produced.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal interface IDotNetFunctionCompilationResult
    {
        IReadOnlyList<DotNetCompilationError> Errors { get; }
        IFunction FunctionImplementation { get; }
    }
}
