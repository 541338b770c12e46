using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a constant of the same name is replaced with a new definition.
    /// </summary>
    public sealed class ConstantReplacedEventArgs : EventArgs
    {
        public ConstantReplacedEventArgs(IConstantDefinition oldConstantDefinition, IConstantDefinition newConstantDefinition)
        {
            OldConstantDefinition = oldConstantDefinition;
            NewConstantDefinition = newConstantDefinition;
        }

        public IConstantDefinition OldConstantDefinition { get; }

        public IConstantDefinition NewConstantDefinition { get; }
    }
}
