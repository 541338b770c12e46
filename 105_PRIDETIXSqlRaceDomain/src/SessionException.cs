using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Exception that is thrown when a <see cref="SessionLoader"/> fails to complete an operation, like e.g. creating a session.
    /// </summary>
    [Serializable]
    public class SessionException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionException"/> class.
        /// </summary>
        public SessionException(SessionKey key, string message) : base(message)
        {
            Key = key;
        }

        /// <summary>
        ///   Gets the <see cref = "SessionKey" /> for which the exception occurred.
        /// </summary>
        public SessionKey Key { get; private set; }
    }
}
