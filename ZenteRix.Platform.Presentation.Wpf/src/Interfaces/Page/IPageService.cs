using System;
using System.Collections.Generic;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using PageModel = ZenteRix.Api.Model.Page;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.Page
{
    /// <summary>
    /// The pages of the current workbook: adding, removing, renaming and selecting them, announced
    /// through <see cref="PageUpdated"/>.
    /// </summary>
    public interface IPageService
    {
        event EventHandler<PageEventArgs> PageUpdated;

        /// <summary>
        /// While true, page selection changes are not followed (the workbook is being built or closed).
        /// </summary>
        bool DisablePageSelection { get; set; }

        void ActivatePage(PageModel page, bool isSelected);

        void AddPage(PageModel page);

        IList<PageModel> GetAllPages();

        PageModel GetPage(string identity);

        PageModel GetPage(string identity, string parentIdentity);

        void RemovePage(PageModel page);

        void RenamePage(PageModel page, string title);
    }
}
