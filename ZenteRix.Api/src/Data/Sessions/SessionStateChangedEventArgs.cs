using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session's state changed (for example it stopped being live).
    /// </summary>
    public sealed class SessionStateChangedEventArgs : EventArgs
    {
        public SessionStateChangedEventArgs(SessionState oldState, SessionState newState, SessionKey sessionKey = default)
        {
            OldState = oldState;
            NewState = newState;
            SessionKey = sessionKey;
        }

        /// <summary>
        /// The session whose state changed.
        /// </summary>
        public SessionKey SessionKey { get; }

        public SessionState OldState { get; }

        public SessionState NewState { get; }
    }
}
