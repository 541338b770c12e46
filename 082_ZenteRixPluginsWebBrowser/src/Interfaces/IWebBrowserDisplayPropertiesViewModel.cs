/*
 * Declares the settings a web browser display's property editor exposes: home URL, header bar,
 * reopening the last URL, and script error suppression.
 */
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.WebBrowser.Interfaces
{
    internal interface IWebBrowserDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        string DefaultUrl { get; set; }

        bool HeaderBarVisible { get; set; }

        bool OpenLastVisitedUrlOnStartup { get; set; }

        bool SuppressScriptErrors { get; set; }
    }
}
