using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.NotepadDisplay.Interfaces
{
    /// <summary>
    /// The notepad display's view as the host sees it.
    /// </summary>
    internal interface INotepadDisplayView : IDisplay
    {
    }
}
