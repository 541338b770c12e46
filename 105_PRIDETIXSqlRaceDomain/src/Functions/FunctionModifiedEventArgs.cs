using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a saved function definition is changed.
    /// </summary>
    public sealed class FunctionModifiedEventArgs : EventArgs
    {
        public FunctionModifiedEventArgs(IFunctionDefinition functionDefinition)
        {
            FunctionDefinition = functionDefinition;
        }

        public IFunctionDefinition FunctionDefinition { get; }
    }
}
