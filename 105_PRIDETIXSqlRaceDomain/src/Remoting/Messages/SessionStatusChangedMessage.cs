using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Tells subscribed clients that a session's state has changed; the session key travels as
    /// the message key.
    /// </summary>
    internal class SessionStatusChangedMessage : MessageBase
    {
        public SessionStatusChangedMessage(SessionKey sessionKey, SessionState sessionState)
            : base(MessageEntityType.StatusChangedMessage, sessionKey)
        {
            SessionState = sessionState;
        }

        public SessionState SessionState { get; }
    }
}
