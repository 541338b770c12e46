using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The primary session of the composite session changed.
    /// </summary>
    public sealed class PrimarySessionChangedEventArgs : EventArgs
    {
        public PrimarySessionChangedEventArgs(SessionKey sessionKey)
        {
            SessionKey = sessionKey;
        }

        public SessionKey SessionKey { get; }
    }
}
