using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for the current state of a session; the message key is the session key.
    /// </summary>
    internal class SessionStatusRequestMessage : MessageBase
    {
        public SessionStatusRequestMessage(SessionKey sessionKey, string connectionString)
            : base(MessageEntityType.SessionStatusRequest, sessionKey)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }
}
