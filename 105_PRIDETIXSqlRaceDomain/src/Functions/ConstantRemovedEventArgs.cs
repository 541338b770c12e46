using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Raised when a constant is removed from the store.
    /// </summary>
    public sealed class ConstantRemovedEventArgs : EventArgs
    {
        public ConstantRemovedEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
