using System;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A function definition was saved.
    /// </summary>
    public sealed class FunctionSavedEventArgs : EventArgs
    {
        public FunctionSavedEventArgs(IFunctionDefinition functionDefinition)
        {
            FunctionDefinition = functionDefinition;
        }

        public IFunctionDefinition FunctionDefinition { get; }
    }
}
