using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenteRix.Api.Presentation.Menu
{
    /// <summary>
    /// An item of the main menu or of a context menu, with its sub-menu items.
    /// </summary>
    public interface IMenuItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the item's sub-menu is opened (<see cref="IsSubmenuOpen"/> becomes true).
        /// </summary>
        event EventHandler SubMenuOpened;

        string Name { get; set; }

        ICommand Command { get; }

        object CommandParameter { get; set; }

        ImageSource Icon { get; }

        string InputGestureText { get; }

        bool IsCheckable { get; }

        bool IsChecked { get; set; }

        bool IsEnabled { get; set; }

        bool IsSeparator { get; }

        bool IsSubmenuOpen { get; set; }

        IList<IMenuItemViewModel> MenuItems { get; }

        void AddSubMenu(IMenuItemViewModel menuItem);

        void ClearSubMenus();
    }
}
