/*
 * Holds what is needed to create a filter PDA on a session: a parameter identifier, a
 * post-processing and a filter function id, a corner frequency and the sender id. The base message
 * is keyed by a separate messageKey, not by the session, and every property except SenderId can be
 * reassigned after construction.
 */
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class will wrap a message to be sent when a filter PDA is to be created.
    /// </summary>
    public class CreateFilterPdaMessage : MessageBase
    {
        #region Fields
        private SessionKey sessionId;
        private string parameterIdentifier;
        private Guid postProcessingFunctionId;
        private Guid filterFunctionId;
        /// <summary>
        /// Stored as given, with no range check, so zero or negative values pass through unchanged.
        /// </summary>
        private double cornerFrequency;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateFilterPdaMessage"/> class.
        /// </summary>
        public CreateFilterPdaMessage(Guid messageKey, SessionKey sessionId, string parameterIdentifier,
                                      Guid postProcessingFunctionId, Guid filterFunctionId, double cornerFrequency,
                                      System.Guid senderId)
            : base(MessageEntityType.CreateFilterPdaMessage, messageKey)
        {
            this.sessionId = sessionId;
            this.parameterIdentifier = parameterIdentifier;
            this.postProcessingFunctionId = postProcessingFunctionId;
            this.filterFunctionId = filterFunctionId;
            this.cornerFrequency = cornerFrequency;
            // SenderId has only a private setter, so unlike the other values it stays as
            // constructed.
            SenderId = senderId;
        }
        #endregion
        #region Properties

        /// <summary>
        /// These setters write straight to the backing fields, so later readers see any change made
        /// after construction.
        /// </summary>
        public SessionKey SessionId { get { return sessionId; } set { sessionId = value; } }
        public Guid SenderId { get; private set; }
        public string ParameterIdentifier { get { return parameterIdentifier; } set { parameterIdentifier = value; } }
        public Guid PostProcessingFunctionId { get { return postProcessingFunctionId; } set { postProcessingFunctionId = value; } }
        public Guid FilterFunctionId { get { return filterFunctionId; } set { filterFunctionId = value; } }
        public double CornerFrequency { get { return cornerFrequency; } set { cornerFrequency = value; } }
        #endregion
    }
}
