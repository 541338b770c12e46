using System.Collections.Generic;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// The view model of a display on a page.
    /// </summary>
    public interface IDisplayViewModel : IScopedActiveViewModel
    {
        bool IsActive { get; set; }

        bool CanModifyWindowContextMenu { get; }

        IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow();

        IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow();
    }
}
