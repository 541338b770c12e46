using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to load the sessions of a session reference into a set.
    /// </summary>
    public sealed class SessionReferenceLoad : SignalBase
    {
        public SessionReferenceLoad(SessionReference sessionReference)
        {
            SessionReference = sessionReference;
        }

        public SessionReference SessionReference { get; }
    }
}
