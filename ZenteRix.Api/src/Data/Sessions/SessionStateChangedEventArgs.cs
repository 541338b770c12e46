using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session's state changed (for example it stopped being live).
    /// </summary>
    public sealed class SessionStateChangedEventArgs : EventArgs
    {
        public SessionStateChangedEventArgs(SessionState oldState, SessionState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public SessionState OldState { get; }

        public SessionState NewState { get; }
    }
}
