using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session left the composite session.
    /// </summary>
    public sealed class SessionRemovedEventArgs : EventArgs
    {
        public SessionRemovedEventArgs(SessionKey sessionKey)
        {
            SessionKey = sessionKey;
        }

        public SessionKey SessionKey { get; }
    }
}
