using System.Windows.Input;
using System.Windows.Media;

namespace ZenteRix.Api.Presentation.Menu
{
    /// <summary>
    /// Creates context menu items.
    /// </summary>
    public interface IContextMenuManager
    {
        IContextMenuItemViewModel CreateMenuItem(string name, bool isChecked, ICommand command = null, object commandParameter = null,
            ImageSource icon = null);

        IContextMenuItemViewModel CreateMenuItem(string name, string inputGestureText, bool isChecked, ICommand command = null,
            object commandParameter = null, ImageSource icon = null, bool isCheckable = false);

        /// <summary>
        /// A plain menu item running the command, enabled or not.
        /// </summary>
        IContextMenuItemViewModel CreateMenuItem(string name, ICommand executeCommand, bool isEnabled = true);

        /// <summary>
        /// A menu item with a gesture text running the command.
        /// </summary>
        IContextMenuItemViewModel CreateMenuItem(string name, string inputGestureText, ICommand commandHandler);

        IContextMenuItemViewModel CreateMenuSeparator();
    }
}
