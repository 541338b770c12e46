using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps a message to be sent when a session is to be closed.
    /// </summary>
    internal class CloseSessionMessage : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseSessionMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The id of the session</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="senderId">The id of the sender.</param>
        public CloseSessionMessage(SessionKey sessionKey, string connectionString, Guid senderId)
            : base(MessageEntityType.CloseSession, sessionKey)
        {
            ConnectionString = connectionString;
            SenderId = senderId;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public string ConnectionString { get; }

        public Guid SenderId { get; private set; }
    }
}
