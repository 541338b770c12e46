using ZenteRix.Api.Core.Autofac;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for DataSourcesControl.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class DataSourcesControl : UserControl
    {
        public DataSourcesControl()
        {
            this.InitializeComponent();
        }

        private void HandleDataSourceTreeViewKeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the check state of the selected node; other keys and nodes that are
            // not ITreeViewItemViewModel fall through to normal TreeView handling.
            if (((TreeView) sender).SelectedItem is ITreeViewItemViewModel selectedItem && e.Key == Key.Space)
            {
                selectedItem.IsChecked = !selectedItem.IsChecked;
            }
        }

        /// <summary>
        /// Prevents TreeView nodes to be expanded on mouse double click
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void DataSourceTreeView_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the TreeView expanding or collapsing a node
            // on double click.
            e.Handled = true;
        }
    }
}
