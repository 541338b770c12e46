using System;

namespace PRIDETIX.SqlRace.Domain
{
    using SELNEVO.Core;

    /// <summary>
    /// Session status changed event args.
    /// </summary>
    public class SessionStatusChangedEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionStatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="sessionState">State of the session.</param>
        /// <param name="sessionKey">The session key.</param>
        internal SessionStatusChangedEventArgs(SessionState sessionState, SessionKey sessionKey)
        {
            // The constructor is internal and the setters are private, so only this assembly
            // creates these args. Neither value changes after construction.
            this.SessionState = sessionState;
            this.SessionKey = sessionKey;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the session state.
        /// </summary>
        /// <value>The session state.</value>
        public SessionState SessionState { get; private set; }

        /// <summary>
        /// Gets the session key.
        /// </summary>
        /// <value>The session key.</value>
        public SessionKey SessionKey { get; private set; }
        #endregion
    }
}
