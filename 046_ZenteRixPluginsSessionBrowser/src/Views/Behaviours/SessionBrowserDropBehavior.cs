using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours;

#nullable enable
/// <summary>
/// Drop handler for the session tree: Ctrl-drop copies, plain drop moves, and the target row's
/// session view model is passed on.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class SessionBrowserDropBehavior : FrameworkElementDropBehavior
{
    private SessionBrowserAdorner? insertionPoint;

    protected override void OnAssociatedObjectDragEnter(object sender, DragEventArgs e)
    {
        //intentionally set to nothing to allow base to set effects to none
    }

    protected override void OnAssociatedObjectDragLeave(object sender, DragEventArgs e)
    {
        base.OnAssociatedObjectDragLeave(sender, e);
        ShowInsertionPoint(null);
        e.Handled = true;
    }

    protected override void OnAssociatedObjectPreviewDragOver(object sender, DragEventArgs e)
    {
        base.OnAssociatedObjectPreviewDragOver(sender, e);

        // Only the first format is inspected while hovering, though the drop itself scans every
        // format.
        var draggingObject = e.Data.GetData(e.Data.GetFormats()[0]);

        if (draggingObject is not null)
        {
            var dragType = draggingObject.GetType();
            var appropriateDragType = DataTypes.Any(d => d.IsAssignableFrom(dragType));

            e.Effects = appropriateDragType ? DragDropEffects.All : DragDropEffects.None;
        }

        ShowInsertionPoint(e.Effects == DragDropEffects.None || e.OriginalSource is not Visual source ? null : FindVisualParent<TreeListViewItem>(source));
    }

    /// <summary>
    /// Marks the row the drop goes to (each row keeps its own adorner, hidden while the drag is elsewhere).
    /// </summary>
    private void ShowInsertionPoint(TreeListViewItem? row)
    {
        if (!ReferenceEquals(insertionPoint?.AdornedElement, row))
        {
            insertionPoint?.Remove();
            var layer = row is null ? null : AdornerLayer.GetAdornerLayer(row);
            insertionPoint = layer is null ? null : layer.GetAdorners(row)?.OfType<SessionBrowserAdorner>().FirstOrDefault() ?? new SessionBrowserAdorner(row!);
        }

        insertionPoint?.Update();
    }

    private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        // get parent item
        var parentObject = VisualTreeHelper.GetParent(child);

        // item was not found in our visual tree. Exit.
        if (parentObject is null)
        {
            return null;
        }

        // check if the parent item is what we're looking for
        if (parentObject is not T parent)
        {
            return FindVisualParent<T>(parentObject);
        }

        // return the parent element
        return parent;
    }

    #region Event Handling

    protected override void OnAssociatedObjectPreviewDrop(object sender, DragEventArgs e)
    {
        ShowInsertionPoint(null);
        // The effect must be set before the base drop runs, which may read it.
        e.Effects = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
        ? DragDropEffects.Copy
        : DragDropEffects.Move;

        base.OnAssociatedObjectPreviewDrop(sender, e);

        //note this is not data driven through binding
        //some a session row view model (draggable) can be dragged but then how to know it's dataType !!?
        var formats = e.Data.GetFormats().Select(f => e.Data.GetData(f)).Where(d => d is not null).Where(d => DataTypes.Any(dt => dt.IsAssignableFrom(d.GetType())));
        foreach (var draggedObject in formats)
        {
            var treeListViewItem = FindVisualParent<TreeListViewItem>(e.OriginalSource as UIElement);
            ICompositeSessionViewModel? targetSessionViewModel = null;
            if (treeListViewItem is not null)
            {
                targetSessionViewModel = treeListViewItem.DataContext as ICompositeSessionViewModel;
            }

            // The set dropped on becomes the selected set, which its drop loads into.
            if (FindVisualParent<ListBoxItem>(AssociatedObject) is { } setItem)
            {
                setItem.IsSelected = true;
            }

            // The DataContext must implement ISetDroppable or the cast throws.
            var associatedObjectViewModel = (ISetDroppable)AssociatedObject.DataContext;
            e.Handled = associatedObjectViewModel.Drop(draggedObject, targetSessionViewModel);
            // A refused drop stops processing with the event left unhandled.
            if (!e.Handled)
            {
                break;
            }

            if (draggedObject is IDraggable draggable && e.Effects != DragDropEffects.Copy)
            {
                // Removes the dragged item from its source after an accepted drop, unless the
                // effect was Copy.
                draggable.Remove(draggedObject);
            }
            if (draggedObject is List<IDataSourceSessionSummaryViewModel> draggedList)
            {
                foreach (var item in draggedList)
                {
                    item.IsSelected = false;
                }
            }

            // Only the first accepted payload is ever dropped.
            break;
        }
    }

    #endregion Event Handling
}
#nullable disable
