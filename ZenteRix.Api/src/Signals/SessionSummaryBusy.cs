using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The session browser is reading (or has read) its data sources' sessions.
    /// </summary>
    public sealed class SessionSummaryBusy : SignalBase<BusyMessageDetails>
    {
        public SessionSummaryBusy(BusyMessageDetails details)
            : base(details)
        {
        }
    }
}
