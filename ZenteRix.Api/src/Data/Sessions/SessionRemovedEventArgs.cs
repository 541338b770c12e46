using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session left the composite session.
    /// </summary>
    public sealed class SessionRemovedEventArgs : EventArgs
    {
        public SessionRemovedEventArgs(SessionKey sessionKey, ISessionController sessionController)
        {
            SessionKey = sessionKey;
            SessionController = sessionController;
        }

        public SessionKey SessionKey { get; }

        /// <summary>
        /// The session that left.
        /// </summary>
        public ISessionController SessionController { get; }
    }
}
