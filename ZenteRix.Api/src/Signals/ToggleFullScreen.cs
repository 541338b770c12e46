using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Switches the main window in or out of full screen.
    /// </summary>
    public sealed class ToggleFullScreen : SignalBase
    {
    }
}
