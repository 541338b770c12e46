/*
 * Custom mouse handling for the parameter grid that lets a multi-row selection be dragged and
 * applies click, Ctrl-click toggle and Shift-click range selection itself. A preview left press on
 * a row that is already selected clears the selecting flag, and in a multi-row selection it marks
 * a single click handled so the selection survives. Moving with the button held packs the models
 * of the selected parameter sets into a drag. One button-up override clears the flag. The other
 * remembers the last row released without Shift as the range anchor, and applies the custom
 * selection only when the press did not start a selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.DataGrid;

using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.ParameterBrowser.ViewModels;

namespace ZenteRix.Plugins.ParameterBrowser.Behaviors
{
    /// <summary>
    /// Behavior for handling the drag behavior for the parameter browser.
    /// We have to customize this since the default Microsoft behavior uses ctrl key to select
    /// multiple items, and we need to select multiple items using shift key depending on the tab
    /// that the parameter list is in.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class ParameterBrowserDragBehavior : FrameworkElementDragBehavior
    {
        protected override void OnAssociatedObjectLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnAssociatedObjectLeftButtonUp(sender, e);

            var dataGridRowUnderMouse = GetDataGridRowUnderMouse(e);

            // The anchor is replaced on every release without Shift, before any early return, and
            // becomes null if the release is not over a row.
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                firstSelectedParameter = dataGridRowUnderMouse;
            }

            // The flag is still true when the press landed on an unselected row or off any row, so
            // the grid's own selection handling stands in those cases.
            if (selectingParameters)
            {
                return;
            }

            var dataGrid = GetDataGrid(sender);

            // GetDataGrid yields null when the sender is not a ThemedDataGrid or the grid does not
            // have focus.
            if (dataGrid == null || dataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            if (dataGridRowUnderMouse != null)
            {
                // Toggle selection
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    dataGridRowUnderMouse.IsSelected = !dataGridRowUnderMouse.IsSelected;
                }
                // Range selection
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    // A null anchor, or one whose item is no longer in the grid, falls back to
                    // index 0, so the range then starts at the top row.
                    var firstIndex = 0;
                    if (firstSelectedParameter != null)
                    {
                        firstIndex = FindItemInDatagrid(dataGrid, firstSelectedParameter.DataContext);
                        if (firstIndex < 0)
                        {
                            firstIndex = 0;
                        }
                    }

                    var secondIndex = FindItemInDatagrid(dataGrid, dataGridRowUnderMouse.DataContext);

                    var min = Math.Min(firstIndex, secondIndex);
                    var max = Math.Max(firstIndex, secondIndex);

                    // Example: anchor at index 5 and click at index 2 gives min 2 and max 5, so
                    // the selection is cleared and items 2, 3, 4 and 5 are added. If the clicked
                    // row's item is not found, min is -1 and nothing changes.
                    if (min != -1 && max != -1)
                    {
                        dataGrid.SelectedItems.Clear();

                        // inclusive - must select firstIndex/secondIndex. This is different behavior from the rest of Windows.
                        for (var i = min; i <= max; i++)
                        {
                            dataGrid.SelectedItems.Add(dataGrid.Items[i]);
                        }
                    }
                }
                // Select only this row
                else
                {
                    dataGrid.UnselectAll();
                    dataGridRowUnderMouse.IsSelected = true;
                }
            }
        }

        protected override void OnAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnAssociatedObjectMouseLeftButtonUp(sender, e);
            selectingParameters = false;
        }

        protected override void OnAssociatedObjectMouseMove(object sender, MouseEventArgs e)
        {
            base.OnAssociatedObjectMouseMove(sender, e);

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var dataGridRowUnderMouse = GetDataGridRowUnderMouse(e);

            if (dataGridRowUnderMouse == null)
            {
                return;
            }

            var dataGrid = GetDataGrid(sender);

            if (dataGrid == null || dataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            // Every selected item is cast to ParameterSetViewModel, and the drag carries their
            // Model objects, not the view models.
            DraggedParameters draggedParameters = new DraggedParameters(
                dataGrid.SelectedItems
                    .Cast<ParameterSetViewModel>()
                    .Select(x => x.Model)
                    .ToList());

            var dragData = new DataObject();
            dragData.SetData(draggedParameters);
            // DoDragDrop does not return until the drag operation ends.
            DragDrop.DoDragDrop(AssociatedObject, dragData, DragDropEffects.Move);
        }

        protected override void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnAssociatedObjectPreviewMouseLeftButtonDown(sender, e);

            var dataGrid = GetDataGrid(sender);

            if (dataGrid == null)
            {
                return;
            }

            // Set before the row test, so a press off any row also counts as selecting.
            selectingParameters = true;

            var dataGridRowUnderMouse = GetDataGridRowUnderMouse(e);

            if (dataGridRowUnderMouse != null)
            {
                selectingParameters = true;

                // Potential drag start
                if (dataGrid.SelectedItems.Contains(dataGridRowUnderMouse.Item))
                {
                    selectingParameters = false;
                    // Swallowing only single clicks keeps the multi-row selection for a drag,
                    // while double clicks still reach the grid.
                    if (dataGrid.SelectedItems.Count > 1 && e.ClickCount < 2)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the index for the given item in the grid
        /// </summary>
        /// <returns>The index of the item in the grid, or -1</returns>
        private int FindItemInDatagrid(ThemedDataGrid dataGrid, object? toFind)
        {
            // Items are matched by reference, scanning in display order.
            var index = 0;

            foreach (var item in dataGrid.Items)
            {
                if (item == toFind)
                {
                    return index;
                }

                index++;
            }

            // Return -1 if not found
            return -1;
        }

        private static ThemedDataGrid? GetDataGrid(object sender)
        {
            if (sender is not ThemedDataGrid dataGrid)
            {
                return null;
            }

            // Expects the grid's DataContext to be a ParameterBrowserViewModel. While its
            // ParameterGridHasFocus is false, every handler here finds no grid and does nothing.
            if (!((ParameterBrowserViewModel)dataGrid.DataContext).ParameterGridHasFocus)
            {
                return null;
            }

            return dataGrid;
        }

        private static DataGridRow? GetDataGridRowUnderMouse(MouseEventArgs e)
        {
            DependencyObject? dep = (DependencyObject)e.OriginalSource;

            // Walks up the visual tree from the element actually hit until it finds a row or runs
            // out of parents.
            while (dep != null && (dep is not DataGridRow))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            return dep as DataGridRow;
        }

        /// <summary>
        /// Anchor row for Shift range selection.
        /// </summary>
        private DataGridRow? firstSelectedParameter;
        /// <summary>
        /// True while a press is selecting rows rather than possibly starting a drag of the
        /// existing selection.
        /// </summary>
        private bool selectingParameters;
    }
}
