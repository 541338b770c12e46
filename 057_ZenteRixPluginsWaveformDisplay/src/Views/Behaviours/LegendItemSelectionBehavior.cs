/*
 * Turns mouse clicks and Up/Down keys on a legend DataGrid into calls on a selection manager. Each
 * cell whose DataContext is ISelectable is wrapped as a SelectableCell, a grid coordinate whose
 * IsSelected passes through to the item. The manager is created only when the grid is loaded
 * inside a WaveformDisplayView, and that view's key presses move the selection, so the mouse and
 * key handlers rely on Loaded having run first. A single press starts a toggle that the release
 * finishes. A double click selects straight away, skips the following release, and is also
 * forwarded to the legend view model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Services;
using ZenteRix.Platform.Presentation.Wpf.UserControls;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using Microsoft.Xaml.Behaviors;

using SelectionMode = ZenteRix.Plugins.WaveformDisplay.Models.SelectionMode;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    [ExcludeFromCodeCoverage]//NOSONAR
    internal sealed class LegendItemSelectionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Wraps one grid cell as a selectable point: X is the column's display index and Y is the
        /// row item's index in Items. Both are computed on first read and cached, using -1 as "not
        /// yet computed".
        /// </summary>
        private class SelectableCell : ISelectablePoint, ISelectable, IEquatable<ISelectablePoint>
        {
            private int cellIndex = -1;
            private int rowIndex = -1;
            private DataGridRow selectedRow;
            private ISelectable selectable;

            private SelectableCell(DataGrid dataGrid, DataGridCell selectedCell)
            {
                this.DataGrid = dataGrid;
                this.SelectedCell = selectedCell;
            }

            private DataGrid DataGrid { get; }
            private DataGridCell SelectedCell { get; }

            /// <summary>
            /// The row is looked up once and cached; a null cell gives a null row.
            /// </summary>
            private DataGridRow SelectedRow => selectedRow ?? (selectedRow = SelectedCell?.FindParent<DataGridRow>());

            /// <summary>
            /// Returns null when the cell is null or its DataContext is not ISelectable, so callers
            /// can skip non-selectable cells with a single null test.
            /// </summary>
            internal static SelectableCell New(DataGrid dataGrid, DataGridCell selectedCell)
            {
                SelectableCell selectableCell = new SelectableCell(dataGrid, selectedCell);

                return selectableCell.Selectable != null ? selectableCell : null;
            }

            /// <summary>
            /// Once cached, X keeps its first value even if the column is later reordered. A cached
            /// -1 is recomputed on the next read.
            /// </summary>
            public int X => cellIndex != -1 ? cellIndex : cellIndex = SelectedCell?.Column.DisplayIndex ?? -1;

            /// <summary>
            /// Items.IndexOf returns -1 when the row's item is not in the grid, and that case is
            /// not cached.
            /// </summary>
            public int Y => rowIndex != -1 ? rowIndex : rowIndex = DataGrid?.Items.IndexOf(SelectedRow.DataContext) ?? -1;

            private ISelectable Selectable => selectable ?? (selectable = SelectedCell?.DataContext as ISelectable);

            public bool IsSelected
            {
                get { return Selectable?.IsSelected ?? false; }
                set
                {
                    if (Selectable != null)
                    {
                        Selectable.IsSelected = value;
                    }
                }
            }

            /// <summary>
            /// Equality uses coordinates only, so two wrappers made from separate lookups of the
            /// same cell compare equal for the selection manager.
            /// </summary>
            public bool Equals(ISelectablePoint other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return X == other.X && Y == other.Y;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                return obj.GetType() == GetType() && this.Equals((ISelectablePoint)obj);
            }

            /// <summary>
            /// Example: X=2, Y=5 gives 794 ^ 5 = 799.
            /// </summary>
            public override int GetHashCode()
            {
                return (X * 397) ^ Y;
            }
        }

        private DataGrid dataGrid;
        private SelectableCell selectedCell;
        private ISelectionManager selectionManager;
        private WaveformDisplayView waveformDisplay;
        private bool doubleClickInProgress;

        protected override void OnAttached()
        {
            base.OnAttached();

            // This is a hard cast, so attaching the behaviour to anything but a DataGrid throws
            // InvalidCastException. Preview events let the behaviour see clicks before the grid
            // handles them.
            dataGrid = (DataGrid)AssociatedObject;
            dataGrid.Loaded += HandleIsLoaded;

            dataGrid.PreviewMouseLeftButtonDown += HandleDataGridMouseLeftButtonDown;
            dataGrid.PreviewMouseLeftButtonUp += HandleDataGridMouseLeftButtonUp;
            dataGrid.PreviewMouseDoubleClick += HandleDataGridMouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            dataGrid.Loaded -= HandleIsLoaded;

            dataGrid.PreviewMouseLeftButtonDown -= HandleDataGridMouseLeftButtonDown;
            dataGrid.PreviewMouseLeftButtonUp -= HandleDataGridMouseLeftButtonUp;
            dataGrid.PreviewMouseDoubleClick -= HandleDataGridMouseDoubleClick;

            if (waveformDisplay != null)
            {
                waveformDisplay.PreviewKeyDown -= HandleWaveformDisplayPreviewKeyDown;
            }
        }

        /// <summary>
        /// The query is lazy. The manager receives it as a delegate, and each enumeration walks the
        /// grid's cells as they are at that moment.
        /// </summary>
        private IEnumerable<SelectableCell> GetSelectableCells()
        {
            return dataGrid
                .FindChildren<DataGridCell>()
                .Select(x => SelectableCell.New(dataGrid, x))
                .Where(x => x != null);
        }

        private DataGridCell GetSelectedDataGridCell(int rowIndex, int cellIndex)
        {
            // ContainerFromIndex returns null for a row with no generated container, which gives a
            // null cell. The cell index is the position among the row's DataGridCell children, and
            // ElementAtOrDefault yields null when it is out of range.
            var selectedRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            return selectedRow?.FindChildren<DataGridCell>().ElementAtOrDefault(cellIndex);
        }

        private SelectionMode GetSelectionMode()
        {
            // Shift is checked first, so Shift+Ctrl gives Region.
            bool isRegionModifierKeyDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            bool isMultipleModifierKeyDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            if (isRegionModifierKeyDown)
            {
                return SelectionMode.Region;
            }

            return isMultipleModifierKeyDown ? SelectionMode.Multiple : SelectionMode.Single;
        }

        private void HandleDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Hard casts: the grid must be an AtlasThemedDataGrid whose DataContext is a
            // LegendViewModel.
            var dataGrid = (AtlasThemedDataGrid)sender;
            var legendViewModel = (ViewModels.LegendViewModel)dataGrid.DataContext;
            legendViewModel.OnParameterDoubleClick();
        }

        private void HandleDataGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var selectedCell = ((DependencyObject)e.OriginalSource).FindParent<DataGridCell>();
            var selectionMode = GetSelectionMode();
            // Clicking outside any cell without modifiers clears the selection. The null cell then
            // makes New return null, so the method stops there.
            if (selectedCell == null && selectionMode == SelectionMode.Single)
            {
                selectionManager.DeselectAll();
            }

            var selectableCell = SelectableCell.New(dataGrid, selectedCell);

            if (selectableCell == null)
            {
                return;
            }

            this.selectedCell = selectableCell;

            // A ClickCount above 1 is the second press of a double click. It selects directly
            // instead of toggling and flags the release to be ignored.
            if (e.ClickCount != 1)
            {
                selectionManager.Select(this.selectedCell, selectionMode);
                doubleClickInProgress = true;
            }
            else
            {
                selectionManager.ToggleMouseDownAction(this.selectedCell, selectionMode);
            }
        }

        private void HandleDataGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Consumes the release that follows a double click, so that click is not toggled a
            // second time.
            if (doubleClickInProgress)
            {
                doubleClickInProgress = false;
                return;
            }

            if (selectedCell != null)
            {
                // The mode is read again at release time, so changing a modifier between press and
                // release changes the outcome.
                selectionManager.ToggleMouseUpAction(selectedCell, GetSelectionMode());
            }

            // Cleared so a release with no matching press in a cell does nothing.
            selectedCell = null;
        }

        private void HandleIsLoaded(object sender, RoutedEventArgs e)
        {
            waveformDisplay = dataGrid.FindParent<WaveformDisplayView>();

            if (waveformDisplay != null)
            {
                // Removing before adding keeps repeated Loaded events from subscribing twice. Each
                // load also builds a new manager, discarding the earlier selection state.
                waveformDisplay.PreviewKeyDown -= HandleWaveformDisplayPreviewKeyDown;
                waveformDisplay.PreviewKeyDown += HandleWaveformDisplayPreviewKeyDown;
                selectionManager = new SelectionManager(GetSelectableCells);
            }
        }

        private void HandleWaveformDisplayPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var lastSelectedPoint = selectionManager.Last;
            if (lastSelectedPoint == null)
            {
                return;
            }

            // Example: with 10 items, Up at Y=0 gives -1 and Down at Y=9 gives 10, so both return
            // without moving. The column stays the last point's X.
            int rowIndex;
            switch (e.Key)
            {
                case Key.Up:
                    rowIndex = lastSelectedPoint.Y - 1;
                    if (rowIndex < 0)
                    {
                        return;
                    }

                    break;

                case Key.Down:
                    rowIndex = lastSelectedPoint.Y + 1;
                    if (rowIndex >= dataGrid.Items.Count)
                    {
                        return;
                    }

                    break;

                default:
                    return;
            }

            var dataGridCell = GetSelectedDataGridCell(rowIndex, lastSelectedPoint.X);
            var newSelectedCell = SelectableCell.New(dataGrid, dataGridCell);
            if (newSelectedCell == null)
            {
                return;
            }

            SelectionMode selectionMode = GetSelectionMode();
            // Ctrl+arrow is treated as a plain move rather than adding to the selection, while
            // Shift+arrow stays Region and extends the selection.
            selectionMode = selectionMode == SelectionMode.Multiple ? SelectionMode.Single : selectionMode;

            selectionManager.Select(newSelectedCell, selectionMode);
        }
    }
}
