using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for the current time range of a session.
    /// </summary>
    internal class SessionTimerangeRequestMessage : MessageBase
    {
        public SessionTimerangeRequestMessage(SessionKey sessionKey, string connectionString)
            : base(MessageEntityType.SessionTimerangeRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }
}
