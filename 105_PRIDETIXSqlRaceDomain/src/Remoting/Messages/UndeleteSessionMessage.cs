using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server to restore a deleted session; the sender id tells the server who sent it.
    /// </summary>
    internal class UndeleteSessionMessage : MessageBase
    {
        public UndeleteSessionMessage(SessionKey sessionKey, Guid senderId)
            : base(MessageEntityType.UndeleteSession, Guid.Empty)
        {
            SessionKey = sessionKey;
            SenderId = senderId;
        }

        public SessionKey SessionKey { get; }

        public Guid SenderId { get; }
    }
}
