/*
 * Declares the web browser view model's settings together with the current Url and the last
 * visited URL, which views bind to or update.
 */
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.WebBrowser.Interfaces
{
    internal interface IWebBrowserViewModel : IDisplayViewModel
    {
        string DefaultUrl { get; set; }

        bool HeaderBarVisible { get; set; }

        string LastVisitedUrl { get; set; }

        bool OpenLastVisitedUrlOnStartup { get; set; }

        bool SuppressScriptErrors { get; set; }

        string Url { get; set; }
    }
}
