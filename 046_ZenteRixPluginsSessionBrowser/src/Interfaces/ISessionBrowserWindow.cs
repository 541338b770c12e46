using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    /// <summary>
    /// The session browser's window, registered with the view registry under "SessionBrowserWindow".
    /// </summary>
    public interface ISessionBrowserWindow : IWindow
    {
    }
}
