using System.Windows;

namespace ZenteRix.Api.Presentation.Menu
{
    /// <summary>
    /// An item of a context menu.
    /// </summary>
    public interface IContextMenuItemViewModel : IMenuItemViewModel
    {
        /// <summary>
        /// Whether the item shows in the menu.
        /// </summary>
        Visibility IsVisible { get; set; }

        /// <summary>
        /// The item's place among its menu's items.
        /// </summary>
        int Index { get; set; }
    }
}
