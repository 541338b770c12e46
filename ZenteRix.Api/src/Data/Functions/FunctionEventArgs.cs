using System;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A function definition was added, modified, removed or renamed.
    /// </summary>
    public sealed class FunctionEventArgs : EventArgs
    {
        public FunctionEventArgs(Guid functionDefinitionInstanceId)
        {
            FunctionDefinitionInstanceId = functionDefinitionInstanceId;
        }

        public Guid FunctionDefinitionInstanceId { get; }
    }
}
