/*
 * Asks the data context to refresh its selected session summaries on a right-button release, in
 * the tunnelling phase, before the grid handles the event. The DataContext is cast directly, so a
 * null or differently typed context makes the handler throw.
 */
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    internal sealed class TreeListViewContextMenuBehavior : Behavior<TreeListView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseRightButtonUp += HandleAssociatedObjectRightMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewMouseRightButtonUp -= HandleAssociatedObjectRightMouseUp;
        }

        private void HandleAssociatedObjectRightMouseUp(object sender, MouseButtonEventArgs e)
        {
            IDataSourceSessionSummariesViewModel viewModel = (IDataSourceSessionSummariesViewModel)((TreeListView)sender).DataContext;
            
            // preserve selection
            viewModel.RefreshSelectedSessionSummaries();
        }
    }
}
