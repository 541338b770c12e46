using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;

namespace ZenteRix.Client.Presentation.Pages
{
    /// <summary>
    /// <see cref="IPageService"/> over the pages of the workbook service's current workbook. Selection and
    /// title changes are announced when they change the page.
    /// </summary>
    public sealed class PageService : IPageService
    {
        private readonly IWorkbookService workbookService;

        public PageService(IWorkbookService workbookService)
        {
            this.workbookService = workbookService;
        }

        public event EventHandler<PageEventArgs> PageUpdated;

        public bool DisablePageSelection { get; set; }

        /// <summary>
        /// With no current workbook, a new empty list is returned each time. Lookups then find
        /// nothing.
        /// </summary>
        private List<Page> Pages => workbookService.CurrentWorkbook?.Pages ?? new List<Page>();

        public void ActivatePage(Page page, bool isSelected)
        {
            // No change, no event.
            if (page.IsSelected == isSelected)
            {
                return;
            }

            page.IsSelected = isSelected;
            PageUpdated?.Invoke(this, new PageEventArgs(page, PageEventAction.SelectionChanged));
        }

        public void AddPage(Page page)
        {
            // A page the workbook already contains is not added twice. Adding and removing raise
            // no PageUpdated.
            if (!Pages.Contains(page))
            {
                workbookService.CurrentWorkbook.Pages.Add(page);
            }
        }

        public IList<Page> GetAllPages()
        {
            // A copy, so changes to it don't reach the workbook's list.
            return Pages.ToList();
        }

        public Page GetPage(string identity)
        {
            return Pages.FirstOrDefault(p => p.Identity == identity);
        }

        public Page GetPage(string identity, string parentIdentity)
        {
            // Both identities must match exactly. A null parent identity matches only pages whose
            // parent identity is null.
            return Pages.FirstOrDefault(p => p.Identity == identity && p.ParentIdentity == parentIdentity);
        }

        public void RemovePage(Page page)
        {
            // Does nothing when there is no current workbook.
            workbookService.CurrentWorkbook?.Pages.Remove(page);
        }

        public void RenamePage(Page page, string title)
        {
            if (page.Title == title)
            {
                return;
            }

            page.Title = title;
            PageUpdated?.Invoke(this, new PageEventArgs(page, PageEventAction.TitleChanged));
        }
    }
}
