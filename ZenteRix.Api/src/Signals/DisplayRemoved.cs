using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a display is removed; carries its identity.
    /// </summary>
    public sealed class DisplayRemoved : SignalBase<string>
    {
        public DisplayRemoved(string identity)
            : base(identity)
        {
        }
    }
}
