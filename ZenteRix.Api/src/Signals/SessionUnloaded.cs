using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A composite session was unloaded.
    /// </summary>
    public sealed class SessionUnloaded : SignalBase<SessionUnloadedData>
    {
        public SessionUnloaded(SessionUnloadedData data)
            : base(data)
        {
        }
    }
}
