/*
 * Supplies the automation server's base class with the host's current pages and displays, read
 * from the docking layout. The active page is found by asking ActiveDisplayManager for the active
 * page's scope identity and looking that up in the dock site manager. The workbook's pages are the
 * page view models behind the main dock site's document windows, and its displays are those pages'
 * displays joined into one list.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Server;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Host
{
    internal sealed class AutomationServiceHost : AutomationServiceHostBase
    {
        private readonly IAtlasDockSiteManager atlasDockSiteManager;

        public AutomationServiceHost(IComponentResolver componentResolver) : base(componentResolver)
        {
            // Resolved once at construction, so the dock site manager must already be registered
            // in the container when this host is built.
            atlasDockSiteManager = componentResolver.Resolve<IAtlasDockSiteManager>();
        }

        protected override IPageViewModel ActivePage
        {
            get
            {
                var activePageScopeIdentity = ActiveDisplayManager.GetActivePageScopeIdentity();
                return atlasDockSiteManager.GetPage(activePageScopeIdentity);
            }
        }

        protected override IList<IDisplayViewModel> GetDisplaysOfActiveWorkbook()
        {
            // A fresh list is built on each call; displays keep the order of their pages, and
            // within each page they keep that page's own order.
            var displays = new List<IDisplayViewModel>();

            foreach (var page in GetPagesOfActiveWorkbook())
            {
                displays.AddRange(page.Displays);
            }

            return displays;
        }

        protected override IList<IPageViewModel> GetPagesOfActiveWorkbook()
        {
            var pages = new List<IPageViewModel>();
            var dockSite = atlasDockSiteManager.GetMainDockSite();
            var documentWindows = dockSite.DocumentWindows;
            // A document window whose DataContext is not an IPageViewModel is skipped.
            // GetDisplaysOfActiveWorkbook can then read Displays from every entry.
            pages.AddRange(documentWindows.Select(dw => dw.DataContext).OfType<IPageViewModel>());
            return pages;
        }
    }
}
