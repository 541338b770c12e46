/*
 * Error event data with a message and an error kind, plus an optional exception, client id or
 * session key. Each constructor fills a different subset, and anything left unset keeps its
 * default.
 */
using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public class MessagingErrorEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Exception stays null here, and ToString then prints the text "null" for it.
        /// </summary>
        public MessagingErrorEventArgs(string message, MessagingErrorEventType messagingErrorEventType)
        {
            Message = message;
            MessagingErrorEventType = messagingErrorEventType;
        }

        public MessagingErrorEventArgs(string message, MessagingErrorEventType messagingErrorEventType, Exception exception)
        {
            Message = message;
            Exception = exception;
            MessagingErrorEventType = messagingErrorEventType;
        }

        /// <summary>
        /// This is the only constructor that sets ClientId; every other constructor leaves it as
        /// Guid.Empty.
        /// </summary>
        public MessagingErrorEventArgs(string message, Guid clientId, MessagingErrorEventType messagingErrorEventType, Exception exception)
        {
            Message = message;
            Exception = exception;
            MessagingErrorEventType = messagingErrorEventType;
            ClientId = clientId;
        }

        /// <summary>
        /// This is the only constructor that sets SessionKey.
        /// </summary>
        public MessagingErrorEventArgs(SessionKey sessionKey, string message, MessagingErrorEventType messagingErrorEventType, Exception exception)
        {
            SessionKey = sessionKey;
            Message = message;
            Exception = exception;
            MessagingErrorEventType = messagingErrorEventType;
        }

        #endregion

        #region Public properties

        public Guid ClientId { get; private set; }

        public Exception Exception { get; private set; }

        public string Message { get; private set; }

        public MessagingErrorEventType MessagingErrorEventType { get; private set; }

        public SessionKey SessionKey { get; private set; }

        #endregion

        public override string ToString()
        {
            // The exception is printed with its full ToString, which includes the stack trace;
            // ClientId is not included in the output.
            return $"Error: {MessagingErrorEventType}, Message: {Message}, Exception: {(Exception == null ? "null" : Exception.ToString())}, Session: {SessionKey}";
        }
    }
}
