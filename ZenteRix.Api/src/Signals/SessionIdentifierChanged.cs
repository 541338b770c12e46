using SELNEVO.Core;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The identifier text of the live session changed.
    /// </summary>
    public sealed class SessionIdentifierChanged : SignalBase
    {
        public SessionIdentifierChanged(string identifier)
        {
            Identifer = identifier;
        }

        public SessionIdentifierChanged(string identifier, SessionKey sessionKey)
            : this(identifier)
        {
            SessionKey = sessionKey;
        }

        /// <summary>
        /// The new identifier (the name as the callers spell it).
        /// </summary>
        public string Identifer { get; }

        /// <summary>
        /// The session whose identifier changed.
        /// </summary>
        public SessionKey SessionKey { get; }
    }
}
