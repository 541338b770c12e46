using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Tells subscribed clients that a session's identifier (its name) has changed.
    /// </summary>
    internal class SessionIdentifierChangedMessage : MessageBase
    {
        public SessionIdentifierChangedMessage(SessionKey sessionKey, string identifier)
            : base(MessageEntityType.SessionIdentifierChangedMessage, sessionKey)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }
}
