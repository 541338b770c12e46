using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Docking;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces
{
    /// <summary>
    /// The workbook's docking layout: the main dock site with its pages, the page groups (floating page
    /// hosts, by unique id) and the active page and display.
    /// </summary>
    public interface IAtlasDockSiteManager
    {
        void ActivatePage(IScopedActiveViewModel pageViewModel);

        void ActivateDisplay(IScopedActiveViewModel dataContext);

        bool FindHostDevice(Guid uniqueId);

        IEnumerable<IPageViewModel> GetActivePageGroupPages();

        IEnumerable<IPageViewModel> GetAllPageViewModelsByUniqueId(Guid uniqueId);

        DockSite GetMainDockSite();

        Guid GetMainDockSiteUniqueId();

        IEnumerable<IPageViewModel> GetNonFloatingPageViewModels();

        IPageViewModel GetPage(IScopeIdentity pageScopeIdentity);

        void SetFloatingWindowTitle(Guid uniqueId, string title);
    }
}
