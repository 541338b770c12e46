using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to copy the session reference of the active set.
    /// </summary>
    public sealed class SessionReferenceCopy : SignalBase
    {
    }
}
