/*
 * Defines a browser display view that can save its current content as an image, using a logger, a
 * signal bus and a title.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Displays;


namespace ZenteRix.Plugins.WebBrowser.Interfaces
{
    internal interface IWebBrowserView : IDisplay
    {
        void CaptureDisplayToImage(ILogger logger, ISignalBus signalBus, string displayTitle);
    }
}
