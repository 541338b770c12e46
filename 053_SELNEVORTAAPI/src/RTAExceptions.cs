using System;
using System.Net;
using System.Net.WebSockets;

namespace SELNEVO.RTA.API
{
    /// <summary>
    /// Base class for exceptions thrown by the RTA API
    /// </summary>
    [Serializable]
    public class RTAException : Exception
    {
        /// <inheritdoc/>
        public RTAException() : base()
        {

        }

        /// <inheritdoc/>
        public RTAException(string message) : base(message)
        {
        }

        /// <inheritdoc/>
        public RTAException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Thrown on errors in communicating with an RTA server
    /// </summary>
    [Serializable]
    public class RTANetworkException : RTAException
    {
        /// <inheritdoc/>
        public RTANetworkException() : base()
        {

        }

        /// <inheritdoc/>
        public RTANetworkException(string message) : base(message)
        {
        }

        /// <inheritdoc/>
        public RTANetworkException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Thrown on errors in server operation
    /// </summary>
    [Serializable]
    public class RTAServerException : RTAException
    {
        /// <summary>
        /// Create a new server exception
        /// </summary>
        /// <param name="statusCode">The original status code causing this exception</param>
        /// <param name="reasonPhrase">The reason phrase listed in the response</param>
        public RTAServerException(HttpStatusCode statusCode, string reasonPhrase) : base(reasonPhrase)
        {
            // The reason phrase becomes the exception message, so Message carries the server's
            // wording and StatusCode carries the code.
            StatusCode = statusCode;
        }

        /// <summary>
        /// The status code from the server
        /// </summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// In this context, the reason phrase.
        /// </summary>
        public override string Message => base.Message;
    }
    
    /// <summary>
    /// Thrown on errors in server operation
    /// </summary>
    [Serializable]
    public class RTAWebSocketServerException : RTAException
    {
        /// <summary>
        /// Create a new server exception
        /// </summary>
        /// <param name="closeStatus">The close status from the server</param>
        /// <param name="closeStatusDescription">The close status description from the server</param>
        public RTAWebSocketServerException(WebSocketCloseStatus closeStatus, string closeStatusDescription) : base($"{closeStatus}: {closeStatusDescription}")
        {
            // The message text combines status and description, e.g. "ProtocolError: bad request";
            // both are also kept separately for callers that branch on them.
            CloseStatus = closeStatus;
            // May be null when the server sent no description; the formatted message then ends
            // after the colon.
            CloseStatusDescription = closeStatusDescription;
        }

        /// <summary>
        /// The close status from the server
        /// </summary>
        public WebSocketCloseStatus CloseStatus { get; }

        /// <summary>
        /// The close status description from the server
        /// </summary>
        public string CloseStatusDescription { get; }
    }

    /// <summary>
    /// Thrown on errors in handling data. 
    /// </summary>
    /// <remarks>This exception is usually caused by corrupt data in serialized messages; it
    /// can occur on either the client or server.</remarks>
    [Serializable]
    public class RTADataException : RTAException
    {
        /// <inheritdoc/>
        public RTADataException() : base()
        {

        }

        /// <inheritdoc/>
        public RTADataException(string message) : base(message)
        {
        }

        /// <inheritdoc/>
        public RTADataException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
