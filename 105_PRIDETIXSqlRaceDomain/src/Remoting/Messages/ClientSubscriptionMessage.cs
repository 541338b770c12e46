using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps a message to be sent when a client subscribes to a session.
    /// </summary>
    internal class ClientSubscriptionMessage : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSubscriptionMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The session id.</param>
        /// <param name="connectionString">The connection String.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="senderId">The id of the sender.</param>
        public ClientSubscriptionMessage(SessionKey sessionKey, string connectionString, string userName,
                                         Guid senderId)
            : base(MessageEntityType.ClientSubscription, sessionKey)
        {
            // The session key is passed to the base class as the message key, which the SessionKey
            // property reads back.
            ConnectionString = connectionString;
            UserName = userName;
            SenderId = senderId;
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        /// <value>
        /// The session id.
        /// </value>
        public SessionKey SessionKey
        {
            // A cast of the base MessageKey; no separate field holds the session.
            get { return (SessionKey)MessageKey; }
        }

        public Guid SenderId { get; private set; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName { get; private set; }
    }
}
