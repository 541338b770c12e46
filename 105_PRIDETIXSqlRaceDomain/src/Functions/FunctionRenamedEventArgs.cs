using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a function definition is saved under another name.
    /// </summary>
    public sealed class FunctionRenamedEventArgs : EventArgs
    {
        public FunctionRenamedEventArgs(IFunctionDefinition functionDefinition, string oldName)
        {
            FunctionDefinition = functionDefinition;
            OldName = oldName;
        }

        public IFunctionDefinition FunctionDefinition { get; }

        public string OldName { get; }
    }
}
