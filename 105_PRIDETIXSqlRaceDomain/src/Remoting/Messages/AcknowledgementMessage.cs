using System;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps an acknowledgement to be sent to a client
    /// </summary>
    internal class AcknowledgementMessage : MessageBase
    {
        #region Fields
        /// <summary>
        /// Holds the error text; the message key is always Guid.Empty, so an acknowledgement is not
        /// tied to a session.
        /// </summary>
        private readonly string message;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AcknowledgementMessage"/> class.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public AcknowledgementMessage(string errorMessage) : base(MessageEntityType.AcknowledgementMessage, Guid.Empty) { message = errorMessage; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message
        {
            get { return message; }
        }
        #endregion
    }
}
