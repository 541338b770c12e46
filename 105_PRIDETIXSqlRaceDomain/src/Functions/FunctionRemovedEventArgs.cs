using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a function definition is removed.
    /// </summary>
    public sealed class FunctionRemovedEventArgs : EventArgs
    {
        public FunctionRemovedEventArgs(IFunctionDefinition functionDefinition)
        {
            FunctionDefinition = functionDefinition;
        }

        public IFunctionDefinition FunctionDefinition { get; }
    }
}
