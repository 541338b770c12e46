/*
 * Starts a drag of the legend's selected parameter sets and marks where a dragged set would land.
 * A left press on a TextBlock arms the drag and records a window-relative start point. A mouse
 * move past the system drag distance disarms it and calls StartDrag, which packs the distinct
 * parent parameter sets into DraggedParameters and runs DoDragDrop; that call blocks until the
 * drop ends. During drag-over, the hovered set is flagged DropAbove or DropBelow.
 * hoveredParameterSetViewModel tracks which set's highlight must be removed when the pointer moves
 * on or the drag finishes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Platform.Presentation.Wpf.UserControls;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class LegendDragBehavior : FrameworkElementDragBehavior
    {
        /// <summary>
        /// Recorded with GetPosition(null), relative to the root element, and compared in the same
        /// coordinates on mouse move.
        /// </summary>
        private Point dragStartPoint;
        /// <summary>
        /// Set only by a press on a TextBlock, and cleared on release or when a drag starts, so one
        /// press starts at most one drag.
        /// </summary>
        private bool readyToDrag;
        /// <summary>
        /// The set currently showing a drop highlight, or null.
        /// </summary>
        private ParameterSetViewModel hoveredParameterSetViewModel;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += HandleAssociatedObjectMouseLeftButtonUp;
            AssociatedObject.MouseMove += HandleAssociatedObjecMouseMove;
            AssociatedObject.DragOver += HandleAssociatedObjectDragOver;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= HandleAssociatedObjectMouseLeftButtonUp;
            AssociatedObject.MouseMove -= HandleAssociatedObjecMouseMove;
            AssociatedObject.DragOver -= HandleAssociatedObjectDragOver;
        }

        private void HandleAssociatedObjecMouseMove(object sender, MouseEventArgs e)
        {
            if (!readyToDrag)
                return;

            var dragEndPoint = e.GetPosition(null);
            // A drag starts once either axis reaches its threshold: with both thresholds at 4, a
            // move of (3,2) returns and a move of (5,0) starts the drag.
            if (Math.Abs(dragEndPoint.X - dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(dragEndPoint.Y - dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            // Cleared before the blocking drag, so a later move cannot start a second drag from
            // the same press.
            readyToDrag = false;
            // The legend's ParentInstanceIdentifier becomes the source identifier of the package,
            // which the drop behaviour compares with a legend's ParentInstanceIdentifier to choose
            // between reorder and copy.
            var viewModel = (sender as DataGrid)?.DataContext as LegendViewModel;
            if (viewModel != null)
                StartDrag(viewModel.ParentInstanceIdentifier);
        }
        
        private void HandleAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DraggedParameters)))
            {
                // Other data gets None below, so the cursor shows that no drop is allowed.
                e.Effects = DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy;
                // The sender is cast directly, so this must be attached to an AtlasThemedDataGrid.
                var dataGrid = (AtlasThemedDataGrid)sender;
                var dataGridPointerPoint = e.GetPosition(dataGrid);

                HighlightPotentialDropPosition(dataGrid, dataGridPointerPoint, e.OriginalSource);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private void HandleAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource == null)
            {
                return;
            }

            // Only presses on text arm a drag. The event is not handled, so normal row selection
            // still takes place.
            if (e.OriginalSource is TextBlock)
            {
                readyToDrag = true;
                dragStartPoint = e.GetPosition(null);
            }
        }

        private void HandleAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing before the threshold is reached cancels the armed drag.
            if (readyToDrag)
            {
                readyToDrag = false;
            }
        }
        
        private void StartDrag(Guid parentInstanceIdentifier)
        {
            var viewModel = (LegendViewModel)AssociatedObject.DataContext;

            var selectedParameterControllers = viewModel.ParameterSetProvider.GetSelectedParameters();
            var selectedParameterSetModels = new System.Collections.Generic.List<ParameterSetModel>(selectedParameterControllers.Count);
            // Parameters that share a parent set yield one entry: three selected parameters from
            // two sets give two models.
            foreach (var parameterController in selectedParameterControllers)
            {
                var parameterSetModel = viewModel?.ParameterSetProvider?.GetParentParameterSetController(parameterController)?.Model;
                // Sets already added, matched by Identifier, are skipped. The result of Clone is
                // what goes into the package.
                if (parameterSetModel != null && !selectedParameterSetModels.Exists(p => p.Identifier == parameterSetModel.Identifier))
                {
                    selectedParameterSetModels.Add(parameterSetModel.Clone());
                }
            }
            
            // Package the selected parameter sets for drag and drop
            var draggedParameters = new DraggedParameters(parentInstanceIdentifier, selectedParameterSetModels);
            var dataObject = new DataObject();
            // SetData(object) stores the data under its runtime type, which is what
            // GetDataPresent(typeof(DraggedParameters)) checks in the drag-over and drop handlers.
            dataObject.SetData(draggedParameters);

            // Start the drag operation
            DragDrop.DoDragDrop(AssociatedObject, dataObject, DragDropEffects.Copy);

            // Make sure we 100% remove the highlighting if any
            UpdateCurrentlyHoveredParameterSetViewodel(null);
        }
        
        /// <summary>
        /// Flags the parameter set under the pointer with the half of its element the pointer is
        /// in. The previous set's highlight is removed when the target changes.
        /// </summary>
        private void HighlightPotentialDropPosition(AtlasThemedDataGrid grid, Point point, object hoverOverItem)
        {
            var hoveredElement = hoverOverItem as FrameworkElement;

            // If there isn't a TextBlock nearby, clear any dragging setting
            // If the element is the Rectangle indicating a row is selected, do nothing 
            if (hoveredElement is not TextBlock && hoverOverItem is not Rectangle && hoverOverItem is not Border)
            {
                UpdateCurrentlyHoveredParameterSetViewodel(null);
                return;
            }

            if (hoveredElement is Rectangle)
            {
                // A Rectangle keeps the current highlight unchanged.
                return;
            }
            
            if (hoveredElement is Border)
            {
                // For a Border, the point one pixel lower is hit-tested (y 40 tests y 41). Unless
                // that point is also a Border, the current state is kept.
                var wasPanel = grid.InputHitTest(new Point(point.X, point.Y + 1)) as UIElement;
                if (wasPanel is not Border)
                {
                    return;
                }
            }

            // Returns null when the element's DataContext is neither a parameter set nor a
            // parameter; the highlight is then cleared.
            var parameterSetViewModel = GetTextBlockParameterSetViewModeleterSetViewModel(grid, hoveredElement);
            if (parameterSetViewModel == null)
            {
                UpdateCurrentlyHoveredParameterSetViewodel(null);
                return;
            }

            var hoveredElementPoint = hoveredElement.TranslatePoint(new Point(0, 0), grid); 
            var height = hoveredElement.ActualHeight / 2;

            // If the element's top is at grid y 100 and its height is 20, the midpoint is 110: y
            // 112 sets DropBelow and y 108 sets DropAbove.
            if (point.Y > hoveredElementPoint.Y + height)
            {
                parameterSetViewModel.DropBelow = true;
            }
            else
            {
                parameterSetViewModel.DropAbove = true;
            }
            
            // Repeated drag-over events on the same set only set its flag again; the old highlight
            // is removed only when the target changes.
            if (parameterSetViewModel != hoveredParameterSetViewModel)
            {
                UpdateCurrentlyHoveredParameterSetViewodel(parameterSetViewModel);
            }
        }
        
        /// <summary>
        /// A parameter set row resolves directly to its view model. A parameter row resolves
        /// through the legend, using its model's ParentInstanceIdentifier. Anything else gives
        /// null.
        /// </summary>
        private ParameterSetViewModel GetTextBlockParameterSetViewModeleterSetViewModel(AtlasThemedDataGrid grid, FrameworkElement textBlock)
        {
            var dataContext = textBlock.DataContext;

            if (dataContext is ParameterSetViewModel parameterSetViewModel)
            {
                return parameterSetViewModel;
            }
            else if (dataContext is ParameterViewModel parameterViewModel)
            {
                var legendViewModel = grid.DataContext as LegendViewModel;
                if (legendViewModel != null)
                {
                    var parameterSetIdentifier = parameterViewModel.Model.ParentInstanceIdentifier;
                    return legendViewModel.GetParameterSetViewModel(parameterSetIdentifier);
                }
            }
            return null;
        }

        private void UpdateCurrentlyHoveredParameterSetViewodel(ParameterSetViewModel newParameterSetViewModel)
        {
            // Passing null removes the current highlight and leaves nothing tracked.
            hoveredParameterSetViewModel?.RemoveHighlighting();
            hoveredParameterSetViewModel = newParameterSetViewModel;
        }
    }
}
