/*
 * Abstract base of typed messages; the type and key are fixed at construction, and subclasses may
 * override the response timeout.
 */
using System;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public abstract class MessageBase
    {
        #region Constants

        /// <summary>
        /// In milliseconds, as ToString reports; 6000 fits within the ushort range of
        /// ResponseTimeout.
        /// </summary>
        public const int DefaultResponseTimeout = 6000;

        #endregion
        #region Constructors

        protected MessageBase(MessageEntityType messageType, Guid messageKey)
        {
            MessageType = messageType;
            MessageKey = messageKey;
        }

        #endregion

        #region Public properties

        public Guid MessageKey { get; private set; }

        public MessageEntityType MessageType { get; private set; }

        #endregion

        #region Internal properties

        /// <summary>
        /// The value is a ushort, so overrides are limited to 0 to 65535 milliseconds; the int
        /// constant converts implicitly only because it is a constant within that range.
        /// </summary>
        internal virtual ushort ResponseTimeout
        {
            get { return DefaultResponseTimeout; }
        }

        #endregion
        #region Public overridden functions

        public override string ToString()
        {
            return $"Message type: {MessageType}, key: {MessageKey}, response timeout: {ResponseTimeout} milliseconds";
        }
        #endregion
    }
}
