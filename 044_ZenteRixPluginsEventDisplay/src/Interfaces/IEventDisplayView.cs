using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.EventDisplay.Interfaces
{
    /// <summary>
    /// The event display's view as the host sees it: a display with a title.
    /// </summary>
    internal interface IEventDisplayView : IDisplay
    {
    }
}
