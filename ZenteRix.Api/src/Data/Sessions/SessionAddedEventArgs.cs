using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session joined the composite session.
    /// </summary>
    public sealed class SessionAddedEventArgs : EventArgs
    {
        public SessionAddedEventArgs(SessionKey sessionKey)
        {
            SessionKey = sessionKey;
        }

        /// <summary>
        /// The session controller added.
        /// </summary>
        public SessionAddedEventArgs(ISessionController sessionController)
            : this(sessionController.Key)
        {
            SessionController = sessionController;
        }

        public SessionKey SessionKey { get; }

        /// <summary>
        /// The session controller added; null when only its key was given.
        /// </summary>
        public ISessionController SessionController { get; }
    }
}
