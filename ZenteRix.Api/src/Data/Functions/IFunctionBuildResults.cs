using System.Collections.Generic;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The outcome of building a function: no errors when it built.
    /// </summary>
    public interface IFunctionBuildResults
    {
        IList<IFunctionBuildError> Errors { get; }
    }
}
