using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the main window to show the about box.
    /// </summary>
    public sealed class ShowAboutWindow : SignalBase
    {
    }
}
