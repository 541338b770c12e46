using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    internal partial class FilterView
    {
        /// <summary>
        /// Has no explicit base type; the base comes from the XAML root.
        /// </summary>
        public FilterView() => InitializeComponent();

        /// <summary>
        /// Ignore the request to bring the item into view, this solution should work as long as there is no virtualisation setup on the tree,
        /// the expand and collapse functions of the parent tree view do not work with virtualisation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTreeViewnRequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            // Handling the request keeps the tree from scrolling when a node gains focus or
            // expands; this relies on the tree not being virtualised.
            e.Handled = true;
        }
    }
}
