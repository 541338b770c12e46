using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Enables or disables a composite session in every display.
    /// </summary>
    public sealed class ToggleGlobalSessionEnabled : SignalBase<ToggleGlobalSessionEnabledDetails>
    {
        public ToggleGlobalSessionEnabled(ToggleGlobalSessionEnabledDetails details)
            : base(details)
        {
        }
    }
}
