using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Client.Presentation.Menu
{
    /// <summary>
    /// <see cref="IContextMenuManager"/>: items are enabled; an item given as checked is checkable.
    /// </summary>
    public sealed class ContextMenuManager : IContextMenuManager
    {
        public IContextMenuItemViewModel CreateMenuItem(string name, bool isChecked, ICommand command = null, object commandParameter = null,
            ImageSource icon = null)
        {
            // isChecked is also passed as isCheckable, so an item created checked is checkable and
            // one created unchecked is not.
            return CreateMenuItem(name, null, isChecked, command, commandParameter, icon, isChecked);
        }

        public IContextMenuItemViewModel CreateMenuItem(string name, string inputGestureText, bool isChecked, ICommand command = null,
            object commandParameter = null, ImageSource icon = null, bool isCheckable = false)
        {
            // Checkable when asked, and also whenever created checked, so a checked item is never
            // non-checkable. Always enabled.
            return new MenuItemViewModel(name, inputGestureText, isCheckable || isChecked, isChecked, true, command, commandParameter, icon, false);
        }

        public IContextMenuItemViewModel CreateMenuItem(string name, string inputGestureText, ICommand commandHandler)
        {
            return new MenuItemViewModel(name, inputGestureText, false, false, true, commandHandler, null, null, false);
        }

        public IContextMenuItemViewModel CreateMenuItem(string name, ICommand executeCommand, bool isEnabled = true)
        {
            return new MenuItemViewModel(name, null, false, false, isEnabled, executeCommand, null, null, false);
        }

        public IContextMenuItemViewModel CreateMenuSeparator()
        {
            // A separator has no name and no command, and is disabled.
            return new MenuItemViewModel(null, null, false, false, false, null, null, null, true);
        }
    }
}
