using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Errors found when a function definition is checked before it is saved; error ids are in
    /// FunctionValidationErrors.
    /// </summary>
    public class FunctionValidationResults
    {
        public IList<IFunctionValidationError> Errors { get; } = new List<IFunctionValidationError>();
    }
}
