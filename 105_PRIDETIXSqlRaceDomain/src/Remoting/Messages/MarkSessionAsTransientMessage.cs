using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server to mark a session as transient, optionally keeping it until it is freed.
    /// </summary>
    internal class MarkSessionAsTransientMessage : MessageBase
    {
        public MarkSessionAsTransientMessage(SessionKey sessionKey, string connectionString, bool keepTillFree)
            : base(MessageEntityType.MarkSessionAsTransient, sessionKey)
        {
            SessionKey = sessionKey;
            ConnectionString = connectionString;
            KeepTillFree = keepTillFree;
        }

        public SessionKey SessionKey { get; }

        public string ConnectionString { get; }

        public bool KeepTillFree { get; }
    }
}
