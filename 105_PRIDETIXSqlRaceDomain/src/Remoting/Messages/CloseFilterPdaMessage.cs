using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class will wrap a message to be sent when a filter PDA is to be closed.
    /// </summary>
    public class CloseFilterPdaMessage : MessageBase
    {
        #region Fields
        /// <summary>
        /// Unlike most of these messages, the session is kept apart from the message key that is
        /// passed to the base class.
        /// </summary>
        private SessionKey sessionId;
        private string filterParameterId;
        private string connectionString;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseFilterPdaMessage"/> class.
        /// </summary>
        public CloseFilterPdaMessage(Guid messageKey, SessionKey sessionId, string connectionString, string filterParameterId, System.Guid senderId)
            : base(MessageEntityType.CloseFilterPdaMessage, messageKey)
        {
            this.sessionId = sessionId;
            this.filterParameterId = filterParameterId;
            this.connectionString = connectionString;
            SenderId = senderId;
        }
        #endregion
        #region Properties

        /// <summary>
        /// The public setters let these fields change after construction, while SenderId cannot.
        /// </summary>
        public SessionKey SessionId { get { return sessionId; } set { sessionId = value; } }
        public Guid SenderId { get; private set; }
        public string FilterParameterId { get { return filterParameterId; } set { filterParameterId = value; } }
        public string ConnectionString { get { return connectionString; } set { connectionString = value; } }
        #endregion
    }
}
