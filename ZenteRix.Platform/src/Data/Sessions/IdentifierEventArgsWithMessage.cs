using System;

namespace ZenteRix.Platform.Data.Sessions
{
    /// <summary>
    /// The identifier of what an event is about, with the message it gives.
    /// </summary>
    public sealed class IdentifierEventArgsWithMessage<T> : EventArgs
    {
        public IdentifierEventArgsWithMessage(T identifier, string message)
        {
            Identifier = identifier;
            Message = message;
        }

        public T Identifier { get; }

        public string Message { get; }
    }
}
