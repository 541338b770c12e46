/*
 * Attached behavior that scrolls a DataGrid so a newly selected row comes into view. It hooks
 * SelectionChanged when attached and unhooks it when detached.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.GroupedBrowser.Views.Behaviors
{
    internal sealed class DataGridScrollToSelectedItemBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // AssociatedObject can already be null while detaching, so the handler is removed only
            // if a grid is still attached.
            if (AssociatedObject is not null)
            {
                AssociatedObject.SelectionChanged -= OnSelectionChanged;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With several rows selected there is no single row to scroll to, so nothing moves.
            if (AssociatedObject.SelectedItems.Count == 1)
            {
                var dataGrid = (DataGrid)sender;
                dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            }
        }
    }
}
