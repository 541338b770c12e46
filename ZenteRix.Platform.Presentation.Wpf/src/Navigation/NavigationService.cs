using System;
using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;

namespace ZenteRix.Platform.Presentation.Wpf.Navigation
{
    /// <summary>
    /// <see cref="INavigationService"/> over the current workbook's pages: the page with the identifier is
    /// activated in the dock site, as the host does when it navigates to a display. An identifier that names
    /// no page of the workbook (a bit linked to no page holds <see cref="Guid.Empty"/>) changes nothing.
    /// </summary>
    public sealed class NavigationService : INavigationService
    {
        private readonly IAtlasDockSiteManager atlasDockSiteManager;
        private readonly IPageService pageService;

        public NavigationService(IPageService pageService, IAtlasDockSiteManager atlasDockSiteManager)
        {
            this.pageService = pageService;
            this.atlasDockSiteManager = atlasDockSiteManager;
        }

        public void Navigate(Guid pageId)
        {
            Page page = pageService.GetAllPages().FirstOrDefault(p => p.Guid == pageId);
            if (page == null)
            {
                return;
            }

            IPageViewModel pageViewModel = atlasDockSiteManager.GetPage(new ScopeIdentity(page.Identity) { ParentIdentity = page.ParentIdentity });
            if (pageViewModel != null)
            {
                atlasDockSiteManager.ActivatePage(pageViewModel);
            }
        }
    }
}
