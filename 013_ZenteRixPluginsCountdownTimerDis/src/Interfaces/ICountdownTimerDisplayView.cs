using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.CountdownTimerDisplay.Interfaces
{
    /// <summary>
    /// The countdown timer display's view as the host sees it.
    /// </summary>
    internal interface ICountdownTimerDisplayView : IDisplay
    {
    }
}
