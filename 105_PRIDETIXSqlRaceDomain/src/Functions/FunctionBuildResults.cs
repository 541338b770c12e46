using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Errors and warnings collected while a function is built; builders add to Errors.
    /// </summary>
    public class FunctionBuildResults
    {
        public IList<IFunctionBuildError> Errors { get; } = new List<IFunctionBuildError>();
    }
}
