using System;

namespace ZenteRix.Platform.Data.Sessions
{
    /// <summary>
    /// The identifier of what an event is about, with the message it gives (kept in this assembly under the platform's
    /// namespace, which its users import, so that the session API's events can carry it).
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
