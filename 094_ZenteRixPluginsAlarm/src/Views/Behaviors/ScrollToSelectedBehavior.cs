/*
 * Behavior that scrolls a DataGrid so a newly selected row is visible whenever its selection
 * changes.
 */
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.Alarm.Views.Behaviors
{
    internal sealed class ScrollToSelectedBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= OnSelectionChanged;
            base.OnDetaching();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes that only deselect add no items and are skipped; when several items are
            // added at once, only the first one is scrolled to.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            this.AssociatedObject.ScrollIntoView(e.AddedItems[0]);
        }
    }
}
