using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a function definition is added.
    /// </summary>
    public sealed class FunctionAddedEventArgs : EventArgs
    {
        public FunctionAddedEventArgs(IFunctionDefinition functionDefinition)
        {
            FunctionDefinition = functionDefinition;
        }

        public IFunctionDefinition FunctionDefinition { get; }
    }
}
