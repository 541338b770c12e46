using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The zoom box mode was switched to the state given.
    /// </summary>
    public sealed class ZoomBoxModeActiveStatusChanged : SignalBase<ZoomBoxState>
    {
        public ZoomBoxModeActiveStatusChanged(ZoomBoxState zoomBoxState)
            : base(zoomBoxState)
        {
        }
    }
}
