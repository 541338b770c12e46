using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The network became available (true) or unavailable (false).
    /// </summary>
    public sealed class NetworkAvailabilityChanged : SignalBase<bool>
    {
        public NetworkAvailabilityChanged(bool isAvailable)
            : base(isAvailable)
        {
        }
    }
}
