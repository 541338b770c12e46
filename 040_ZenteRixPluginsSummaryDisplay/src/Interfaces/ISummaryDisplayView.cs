using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.SummaryDisplay.Interfaces
{
    /// <summary>
    /// The summary display's view as the host sees it: a display with a title.
    /// </summary>
    public interface ISummaryDisplayView : IDisplay
    {
    }
}
