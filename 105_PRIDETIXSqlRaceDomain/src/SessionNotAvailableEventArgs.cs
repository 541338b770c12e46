using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Session not available event args
    /// </summary>
    public class SessionNotAvailableEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionNotAvailableEventArgs"/> class.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        internal SessionNotAvailableEventArgs(SessionKey sessionKey)
        {
            // The constructor is internal, so only this assembly creates these args. The key is
            // fixed for the object's lifetime.
            this.SessionKey = sessionKey;
        }
        #endregion

        /// <summary>
        /// Gets the session key.
        /// </summary>
        /// <value>The session key.</value>
        public SessionKey SessionKey { get; }
    }
}
