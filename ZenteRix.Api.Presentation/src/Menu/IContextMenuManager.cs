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

        IContextMenuItemViewModel CreateMenuSeparator();
    }
}
