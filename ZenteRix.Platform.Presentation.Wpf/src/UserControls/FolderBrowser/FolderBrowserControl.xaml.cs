using System.Windows;
using System.Windows.Controls;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// The folder browser's tree; its data context is an <see cref="IFolderBrowserControlViewModel"/>.
    /// </summary>
    public partial class FolderBrowserControl : UserControl, IFolderBrowserControl
    {
        public FolderBrowserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The node selected becomes the view model's selected item; a computer's shares or a folder's sub-folders are read
        /// into it the first time.
        /// </summary>
        private async void HandleSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(DataContext is IFolderBrowserControlViewModel viewModel) || !(e.NewValue is IFolderTreeNodeViewModel node))
            {
                return;
            }

            viewModel.SelectedItem = node;
            if (node.Children.Count == 0 && node.FolderType != FolderType.Empty)
            {
                node.IsLoading = true;
                await (node.FolderType == FolderType.Computer ? viewModel.EnumerateShares(node) : viewModel.EnumerateFolders(node));
                node.IsLoading = false;
            }
        }
    }
}
