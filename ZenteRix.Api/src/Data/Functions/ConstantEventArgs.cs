using System;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A constant definition was added, removed or replaced.
    /// </summary>
    public sealed class ConstantEventArgs : EventArgs
    {
        public ConstantEventArgs(IConstantDefinition constantDefinition)
        {
            ConstantDefinition = constantDefinition;
        }

        public IConstantDefinition ConstantDefinition { get; }
    }
}
