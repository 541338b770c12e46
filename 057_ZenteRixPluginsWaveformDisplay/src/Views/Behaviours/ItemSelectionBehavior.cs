using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class ItemSelectionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Row that was already selected at mouse-down; selection is then deferred to mouse-up so a
        /// drag keeps the multi-selection.
        /// </summary>
        private DataGridRow clickedDataGridRow;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += HandleAssociatedObjectMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= HandleAssociatedObjectMouseLeftButtonUp;
        }

        private void HandleAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared on every press so a stale row from an earlier click never affects this
            // release.
            clickedDataGridRow = null;
            var originalSource = (DependencyObject)e.OriginalSource;
            var dataGridRow = originalSource.FindParent<DataGridRow>();

            // Clicking on the DataGrid, but not on a DataGridRow, we select nothing
            if (dataGridRow == null)
            {
                var dataGrid = originalSource.FindParent<DataGrid>();
                if (dataGrid != null)
                {
                    dataGrid.SelectedIndex = -1;
                }
                return;
            }

            if (e.ClickCount == 1)
            {
                // If the row is already selected, flag it and hope the user is trying to drag.
                // Otherwise, select it as with normal click (which happens in onMouseLeftButtonUp)
                if (dataGridRow.IsSelected)
                {
                    clickedDataGridRow = dataGridRow;
                    // Handling the press stops the grid from collapsing the selection to this
                    // single row before a drag can start.
                    e.Handled = true;
                }
            }
            else
            {
                // Double-click; select this row, and let the event bubble up so double-click events are recognized
                dataGridRow.IsSelected = true;
            }
        }

        private void HandleAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var originalSource = (DependencyObject)e.OriginalSource;

            // If our MouseLeftButtonDown "forgot" to select a row because it ended up being a drag, handle setting it.
            var dataGridRow = originalSource.FindParent<DataGridRow>();
            // Only acts when the release lands on the same already-selected row that was flagged
            // at press.
            if (dataGridRow != null && dataGridRow.Equals(clickedDataGridRow) && dataGridRow.IsSelected)
            {
                var dataGrid = dataGridRow.FindParent<DataGrid>();

                if (dataGrid.SelectedItems.Count == 1)
                {
                    // Its the last clicked record, so deselect it instead of reselecting it
                    dataGridRow.IsSelected = false;
                }
                else
                {
                    // A click without a drag on one of several selected rows narrows the selection
                    // to that row.
                    dataGrid.SelectedIndex = dataGridRow.GetIndex();
                }
                e.Handled = true;
            }
            // Always reset so the next release needs a fresh press.
            clickedDataGridRow = null;
        }
    }
}
