using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Sent once the main window is on screen.
    /// </summary>
    public sealed class MainWindowVisible : SignalBase
    {
    }
}
