using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A session was loaded into the set.
    /// </summary>
    public sealed class SessionLoaded : SignalBase<SessionLoadedData>
    {
        public SessionLoaded(SessionLoadedData data)
            : base(data)
        {
        }
    }
}
