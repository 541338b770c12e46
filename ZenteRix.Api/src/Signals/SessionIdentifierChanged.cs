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

        /// <summary>
        /// The new identifier (the name as the callers spell it).
        /// </summary>
        public string Identifer { get; }
    }
}
