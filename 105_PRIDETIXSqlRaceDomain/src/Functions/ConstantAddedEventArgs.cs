using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a constant is added to the store.
    /// </summary>
    public sealed class ConstantAddedEventArgs : EventArgs
    {
        public ConstantAddedEventArgs(IConstantDefinition constantDefinition)
        {
            ConstantDefinition = constantDefinition;
        }

        public IConstantDefinition ConstantDefinition { get; }
    }
}
