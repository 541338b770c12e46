/*
 * Exposes the platform dock site under the page dock site interface.
 */
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;

namespace ZenteRix.Host.Docking
{
    internal class PageDockSite : AtlasDockSite, IPageDockSite
    {
    }
}
