using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server to remove a session; the sender id tells the server who sent it.
    /// </summary>
    internal class RemoveSessionMessage : MessageBase
    {
        public RemoveSessionMessage(SessionKey sessionKey, Guid senderId)
            : base(MessageEntityType.RemoveSession, Guid.Empty)
        {
            SessionKey = sessionKey;
            SenderId = senderId;
        }

        public SessionKey SessionKey { get; }

        public Guid SenderId { get; }
    }
}
