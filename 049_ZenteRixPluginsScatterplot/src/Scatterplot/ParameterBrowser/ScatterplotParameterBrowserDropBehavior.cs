using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Platform.Presentation.Wpf.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.ParameterBrowser
{
    /// <summary>
    /// Overridden <see cref="FrameworkElementDropBehavior" />
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ScatterplotParameterBrowserDropBehavior : FrameworkElementDropBehavior
    {
        protected override void OnAssociatedObjectDragLeave(object sender, DragEventArgs e)
        {
            base.OnAssociatedObjectDragLeave(sender, e);
            // Marking the event handled keeps parent drop targets from reacting as the cursor
            // leaves this list.
            e.Handled = true;
        }

        protected override void OnAssociatedObjectDragEnter(object sender, DragEventArgs e)
        {
            base.OnAssociatedObjectDragEnter(sender, e);
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                // Only the first data type that the drag carries is checked against the display
                // set rule.
                var type = DataTypes?.FirstOrDefault(dt => e.Data.GetDataPresent(dt));
                if (type != null)
                {
                    // Not all data we get from the drag/drop event is the data we want to operate on.  In the case of annotations and versions,
                    // those things are trigging the Drag/Drop event, and need to check that what we are moving is a parameter
                    var dragData = e.Data.GetData(type) as DraggedParameters;

                    if (dragData != null)
                    {
                        var parameters = dragData.ParameterSetModels;
                        if (parameters.Any())
                        {
                            // Only the first dragged set is checked; the rest are taken to share
                            // its display set.
                            var draggedParameterSet = parameters[0];
                            if (!IsDraggedParameterFromSameDisplayList(draggedParameterSet, listBox, AssociatedObject.DataContext as IDroppable))
                            {
                                e.Effects = DragDropEffects.None;
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }
            }

            // Drag effects are set only for supported data types; other payloads keep the base
            // behaviour.
            if (DataTypes != null && DataTypes.Any(dt => e.Data.GetDataPresent(dt)))
            {
                SetDragDropEffects(e);
            }

            e.Handled = true;
        }

        protected override void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            base.OnAssociatedObjectDrop(sender, e);
            var listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }

            var type = DataTypes?.FirstOrDefault(dt => e.Data.GetDataPresent(dt));
            if (type == null)
            {
                return;
            }

            var data = e.Data.GetData(type);

            GetListBoxDropInfo(listBox, e, out var target, out var dropTarget);

            if (data is DraggedParameters dragData)
            {
                var parameters = dragData.ParameterSetModels;
                // Moving across display sets is refused here as well as on drag enter, because
                // enter feedback alone does not block a drop.
                if (parameters.Any() && IsDraggedParameterFromSameDisplayList(parameters[0], listBox, target))
                {
                    // Passing false for removeSource means the target does not remove the dragged
                    // parameters from where they came from.
                    target.Drop(dragData, dropTarget, false);
                }
            }
            else
            {
                target.Drop(data, dropTarget);
            }

            e.Handled = true;
        }

        private static void GetListBoxDropInfo(ListBox listBox, DragEventArgs e, out IDroppable target, out IDropTarget dropTarget)
        {
            Point dropPosition;
            ListBoxItem? listBoxItem;

            // Drill Down
            while (true)
            {
                dropPosition = e.GetPosition(listBox);
                listBoxItem = listBox.ListBoxItemAtPoint(dropPosition);
                if (listBoxItem?.DataContext is not IDroppable explicitTarget)
                {
                    break;
                }

                var childListBox = listBoxItem.FindChildren<ListBox>().FirstOrDefault();
                if (childListBox == null)
                {
                    break;
                }

                listBox = childListBox;
            }

            // If Explicit Target was not identified, use ItemsSource
            target = listBoxItem?.DataContext as IDroppable ?? (IDroppable)listBox.DataContext;
            int targetIndex = listBox.GetTargetListBoxItemIndex(dropPosition);
            dropTarget = new DropTarget(targetIndex);
        }

        /// <summary>
        /// Retrieves the display set that the dragged parameter originated from. This is so that we can  
        /// manage the effect and drop accordingly - dragging a parameter from one displayset onto another
        /// is not allowed and the final drag/drop display set is not implicit but explicit.
        /// </summary>
        private void GetSourceDisplaySet(ListBox listBox, ParameterSetModel draggedParameterSet, out ScatterplotDisplaySetViewModel? displaySetViewModel, out int position)
        {
            // go through each of the source displaysets
            displaySetViewModel = null;
            // Stays at -1 when no display set holds the parameter, and displaySetViewModel then
            // stays null.
            position = -1;
            foreach (ScatterplotDisplaySetViewModel childDisplaySetViewModel in listBox.Items.OfType<ScatterplotDisplaySetViewModel>())
            {
                // see if teh parameter set exists within the collection of parameters
                position = childDisplaySetViewModel.ParameterPosition(draggedParameterSet);

                if (position >= 0)
                {
                    displaySetViewModel = childDisplaySetViewModel;
                    return;
                }
            }
        }

        /// <summary>
        /// Are the dragged parameters from the same parameter set.
        /// We can compare the original display set against the target(no other target is allowed).
        /// Note: if all parameters aren't from the same displaysets, we're not even going to drag, just one is enough
        /// for us to leave.
        /// </summary>
        private bool IsDraggedParameterFromSameDisplayList(ParameterSetModel draggedParameterSet, ListBox parentListBox, IDroppable? target)
        {
            // A parameter with no known source set, or a target that is not a display set, is
            // allowed to drop.
            bool canDrop = true;

            // grab the 'original/current' displayset. We don't need the position
            GetSourceDisplaySet(parentListBox, draggedParameterSet, out ScatterplotDisplaySetViewModel? displaySet, out _);

            // get the display sets of the listbox under mouse point
            if (displaySet != null && target is ScatterplotDisplaySetViewModel && displaySet != target)
            {
                // avoid drag/drop
                canDrop = false;
            }

            return canDrop;
        }
    }
}
