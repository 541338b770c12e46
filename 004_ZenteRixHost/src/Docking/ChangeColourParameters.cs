/*
 * Bundles the page view model, the context menu and the colour combo box into one object, which is
 * passed as the command parameter when the combo box selection changes.
 */
using ZenteRix.Api.Presentation.Pages;
using System.Windows.Controls;

namespace ZenteRix.Host.Docking
{
    internal sealed class ChangeColourParameters 
    {
        public ContextMenu ContextMenu { get; private set; }
        public IPageViewModel ViewModel { get; private set; }
        public ComboBox ComboBox { get; private set; }

        public ChangeColourParameters(IPageViewModel viewModel, ContextMenu menu, ComboBox comboBox)
        {
            ViewModel = viewModel;
            ContextMenu = menu;
            ComboBox = comboBox;
        }
    }
}
