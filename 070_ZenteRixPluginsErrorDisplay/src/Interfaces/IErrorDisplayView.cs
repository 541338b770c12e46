using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.ErrorDisplay.Interfaces
{
    /// <summary>
    /// The error display's view as the host sees it: a display with a title.
    /// </summary>
    public interface IErrorDisplayView : IDisplay
    {
    }
}
