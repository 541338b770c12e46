using System.Collections.Generic;

namespace ZenteRix.Api.Data.Functions
{
    public sealed class FunctionBuildResults : IFunctionBuildResults
    {
        /// <summary>
        /// Starts empty, and errors are added to this list in place.
        /// </summary>
        public IList<IFunctionBuildError> Errors { get; } = new List<IFunctionBuildError>();
    }
}
