using System.Collections.Generic;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// Holds the errors and build results exactly as given; neither is copied or checked for null.
    /// </summary>
    public sealed class FunctionValidationResult : IFunctionValidationResult
    {
        public FunctionValidationResult(IReadOnlyList<IFunctionBuildError> errors, IFunctionBuildResults buildResults)
        {
            Errors = errors;
            BuildResults = buildResults;
        }

        public IReadOnlyList<IFunctionBuildError> Errors { get; }

        public IFunctionBuildResults BuildResults { get; }
    }
}
