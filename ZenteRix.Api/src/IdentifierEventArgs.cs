using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// An event about the object with the identifier.
    /// </summary>
    public sealed class IdentifierEventArgs<T> : EventArgs
    {
        public IdentifierEventArgs(T identifier)
        {
            Identifier = identifier;
        }

        public T Identifier { get; }
    }
}
