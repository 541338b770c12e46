using ZenteRix.Api.Data.Parameters;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Platform.Presentation.Wpf.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.ParameterBrowser
{
    /// <summary>
    /// Custom drag behavior for Scatterplot, which starts dragging the parameter under the mouse once the mouse has moved beyond the system drag distance.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ScatterplotParameterBrowserDragBehavior : FrameworkElementDragBehavior
    {
        /// <summary>
        /// Holds the parameter picked on mouse down; a drag only starts while this is non-null and
        /// isDragging is true.
        /// </summary>
        private IParameterController? draggedParameter;
        private bool isDragging;
        /// <summary>
        /// Window-relative point, because both it and the move position come from
        /// GetPosition(null), so the distance check compares like with like.
        /// </summary>
        private Point startPoint;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += HandleAssociatedObjectPreviewMouseMove;

            // Need to use MouseLeftButtonUp (as opposed to PreviewMouseLeftButtonUp) because the ListBoxItem needs to handle SelectionChanged first so the ParameterBrowser 
            // knows we're deleting things.
            AssociatedObject.MouseLeftButtonUp += HandlePreviewMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= HandlePreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= HandleAssociatedObjectPreviewMouseMove;
            AssociatedObject.MouseLeftButtonUp -= HandlePreviewMouseLeftButtonUp;
        }

        private static ListBoxItem? GetDragItem(object sender, MouseEventArgs e)
        {
            if (sender is not ListBox listBox)
            {
                return null;
            }

            return listBox.ListBoxItemAtPoint(e.GetPosition(listBox));
        }

        private void HandleAssociatedObjectPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // do not process the below events if left mouse is not pressed
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var position = e.GetPosition(null);
            var diff = startPoint - position;

            // With the system minimums (commonly 4 pixels each), a move of 3 pixels right and 5
            // down starts a drag because the vertical distance is exceeded.
            if (isDragging && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                               || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                // Determine if the item dragged was an item.  Do not want to drag a listbox if the space is below the items
                ListBoxItem? item = GetDragItem(sender, e);
                if (item == null)
                {
                    return;
                }

                if (draggedParameter == null)
                {
                    return;
                }

                var dragData = new DataObject();
                dragData.SetData(typeof(IParameterController), draggedParameter);

                // DoDragDrop blocks until the drop finishes, so the state reset below runs only
                // after the whole drag and drop is done.
                DragDrop.DoDragDrop(AssociatedObject, dragData, DragDropEffects.Move);

                // Resetting here stops one press from starting a second drag when the mouse keeps
                // moving after a drop.
                isDragging = false;
                draggedParameter = null;
            }
        }

        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clear any earlier drag first, so a press on empty space or on a non-parameter item
            // never starts a drag.
            isDragging = false;

            ListBoxItem? item = GetDragItem(sender, e);
            if (item == null)
            {
                return;
            }

            var listBox = sender as ListBox;
            // GetDragItem returned an item only when sender is a ListBox, so the null-forgiving
            // operator holds here.
            draggedParameter = listBox!.ItemContainerGenerator.ItemFromContainer(item) as IParameterController;

            if (draggedParameter == null)
            {
                return;
            }

            isDragging = true;
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Despite its name, this handles the bubbling MouseLeftButtonUp; a release without
        /// movement clears the pending drag.
        /// </summary>
        private void HandlePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not ListBox)
            {
                return;
            }

            isDragging = false;
            draggedParameter = null;
        }
    }
}
