/*
 * Drag source behavior for ParameterBrowserView that drags the selected rows of its nested grid,
 * reached through GroupedBrowserView.BrowserGroupItemGridView. A single press on an already
 * selected row in a multi-selection is marked handled so the grid keeps the selection. Moving past
 * the system drag thresholds with the left button held then clones every selected
 * IParameterBrowserGroupItem and starts a copy drag. The view model's InstanceIdentifier travels
 * with the clones.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.DataGrid;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.GroupedBrowser.Views.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class ParameterDragBehavior : DragBehavior<ParameterBrowserView>
    {
        protected override void OnAssociatedObjectMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            // Without the left button held, moving the mouse never starts a drag.
            if (mouseEventArgs.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var currentPoint = mouseEventArgs.GetPosition(null);

            // StartPoint is a base-class member; if both thresholds were 4 pixels, moving 3 right
            // and 2 down would still count as a click, not a drag.
            if (Math.Abs(currentPoint.X - StartPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(currentPoint.Y - StartPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            StartDrag(ParameterMultiSelector);
        }

        protected override void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            base.OnAssociatedObjectPreviewMouseLeftButtonDown(sender, mouseButtonEventArgs);

            var dataGridRow = GetDataGridRowUnderMouse(mouseButtonEventArgs);
            if (dataGridRow is null)
            {
                return;
            }

            // A press on an unselected row falls through to normal selection handling.
            if (!ParameterMultiSelector.SelectedItems.Contains(dataGridRow.Item))
            {
                return;
            }

            // Double clicks (ClickCount of 2) are not swallowed, so the grid's double-click
            // handling still runs.
            if (ParameterMultiSelector.SelectedItems.Count > 1 &&
                mouseButtonEventArgs.ClickCount < 2)
            {
                mouseButtonEventArgs.Handled = true;
            }
        }

        private ThemedDataGrid ParameterMultiSelector
        {
            get
            {
                return AssociatedObject.GroupedBrowserView.BrowserGroupItemGridView;
            }
        }

        private void StartDrag(MultiSelector parameterSource)
        {
            if (parameterSource.DataContext is not ViewModelBase vm)
            {
                return;
            }

            // OfType skips selected items of other types, and the drop target receives clones
            // instead of the grid's own items.
            var cloned = parameterSource.SelectedItems
                .OfType<IParameterBrowserGroupItem>()
                .Select(p => p.Clone())
                .ToList();
            var draggedParameters = new DraggedParameters(vm.InstanceIdentifier, cloned);

            var dataObject = new DataObject();
            dataObject.SetData(draggedParameters);
            DragDrop.DoDragDrop(AssociatedObject, dataObject, DragDropEffects.Copy);
        }

        private static DataGridRow GetDataGridRowUnderMouse(RoutedEventArgs e)
        {
            // Walk up the Visual Tree until we find the DataGridRow.
            var dependencyObject = (DependencyObject)e.OriginalSource;
            // Returns null when the press landed outside any row, such as on a column header or
            // empty grid space.
            while (dependencyObject is not null
                    && !(dependencyObject is DataGridRow))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            return dependencyObject as DataGridRow;
        }
    }
}
