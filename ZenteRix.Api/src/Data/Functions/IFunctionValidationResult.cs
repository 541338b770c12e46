using System.Collections.Generic;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The outcome of checking a function definition: the definition's own errors, then those of a trial build.
    /// </summary>
    public interface IFunctionValidationResult
    {
        IReadOnlyList<IFunctionBuildError> Errors { get; }

        IFunctionBuildResults BuildResults { get; }
    }
}
