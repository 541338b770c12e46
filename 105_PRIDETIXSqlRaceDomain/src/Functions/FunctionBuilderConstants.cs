using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal static class FunctionBuilderConstants
    {
        /// <summary>
        /// Returned by a builder whose build failed: no function, no inputs, no constants.
        /// </summary>
        public static readonly IFunctionBuilderOutput InvalidFunctionBuilderOutput =
            new FunctionBuilderOutput(null, new List<string>(), new List<string>(), 0);
    }
}
