/*
 * Bundles the view model being renamed, the context menu and the text box into one object, which
 * is passed as the command parameter when the text box loses focus.
 */
using ZenteRix.Api.Presentation.ViewModels;
using System.Windows.Controls;

namespace ZenteRix.Host.Docking
{
    internal sealed class RenameParameters
    {
        public ContextMenu ContextMenu { get; private set; }
        public IScopedActiveViewModel ViewModel { get; private set; }
        public TextBox TextBox { get; private set; }

        public RenameParameters(IScopedActiveViewModel viewModel, ContextMenu menu, TextBox textBox)
        {
            ViewModel = viewModel;
            ContextMenu = menu;
            TextBox = textBox;
        }
    }
}
