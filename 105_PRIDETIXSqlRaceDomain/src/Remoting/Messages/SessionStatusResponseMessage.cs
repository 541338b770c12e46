using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The state of the session asked for by a SessionStatusRequestMessage; the message key is
    /// the session key.
    /// </summary>
    internal class SessionStatusResponseMessage : MessageBase
    {
        public SessionStatusResponseMessage(SessionKey sessionKey, SessionState state)
            : base(MessageEntityType.SessionStatusResponse, sessionKey)
        {
            State = state;
        }

        public SessionState State { get; }
    }
}
