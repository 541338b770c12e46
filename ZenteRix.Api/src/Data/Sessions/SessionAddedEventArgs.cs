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

        public SessionKey SessionKey { get; }
    }
}
