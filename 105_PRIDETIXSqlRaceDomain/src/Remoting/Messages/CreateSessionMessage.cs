using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Carries everything needed to create a session in the database named by ConnectionString.
    /// </summary>
    internal class CreateSessionMessage : MessageBase
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSessionMessage"/> class.
        /// </summary>
        /// <param name="key">The key to use for the session</param>
        /// <param name="connectionString">The connection string of the database to store the session in</param>
        /// <param name="identifier">The identifier to use for the session</param>
        /// <param name="dateRecorded">The date that the session was recorded</param>
        /// <param name="teamId">The Id of the team</param>
        /// <param name="sessionType"> Session type</param>
        /// <param name="senderId">The id of the sender.</param>
        public CreateSessionMessage(SessionKey key, string connectionString, string identifier, DateTime dateRecorded,
                                    uint teamId, string sessionType, Guid senderId)
            : base(MessageEntityType.CreateSessionMessage, Guid.Empty)
        {
            // The message key is Guid.Empty because the new session's key travels here in Key
            // instead.
            Key = key;
            ConnectionString = connectionString;
            Identifier = identifier;
            // The DateTime is stored as given, including its Kind.
            DateRecorded = dateRecorded;
            TeamId = teamId;
            SessionType = sessionType;
            SenderId = senderId;
        }
        #endregion

        #region Exposed Methods

        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        /// <value>
        /// The connection string.
        /// </value>
        public string ConnectionString { get; }

        /// <summary>
        /// Gets the recorded date.
        /// </summary>
        /// <value>
        /// The date recorded.
        /// </value>
        public DateTime DateRecorded { get; private set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier for the session.
        /// </value>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public SessionKey Key { get; private set; }

        public Guid SenderId { get; private set; }

        /// <summary>
        /// Gets the session type.
        /// </summary>
        public string SessionType { get; private set; }

        /// <summary>
        /// Gets the team id.
        /// </summary>
        /// <value>
        /// The team id.
        /// </value>
        public uint TeamId { get; private set; }
        #endregion
    }
}
