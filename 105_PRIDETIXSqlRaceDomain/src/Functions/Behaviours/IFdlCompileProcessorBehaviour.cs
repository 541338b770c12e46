using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
    /// <summary>
    /// Runs when code that uses a processor is compiled.
    /// </summary>
    internal interface IFdlCompileProcessorBehaviour : IFunctionBehaviour
    {
        // Receives the arguments defined in the fdl code FROM THE FIRST (if there is any defined) ARGUMENT. NOT FROM THE ARGUMENT
        // IN THE ARGUMENT INDEX OF THE REGISTRATION!
        void Execute(IEnumerable<string> arguments);
    }
}
