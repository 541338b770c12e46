using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A session set is loading (or has loaded) sessions.
    /// </summary>
    public sealed class LoadedSessionBusy : SignalBase<BusyMessageDetails>
    {
        public LoadedSessionBusy(BusyMessageDetails details)
            : base(details)
        {
        }
    }
}
