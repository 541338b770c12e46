/*
 * Adjusts mouse selection and the colour-editing state of session rows in a tree list view. A left
 * press on an already selected row records it and selects it again; the matching release then
 * either deselects it, when it is the only selection, or sets it as the tree's SelectedItem, so a
 * press alone does not break a multi-selection. Clicks outside any row clear colour editing on the
 * root session view models. A right press on a row's Rectangle starts colour editing and takes
 * away the row's context menu, which is stored and handed back on a later right press elsewhere on
 * a row. Dragging over the tree selects the row under the pointer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    internal sealed class TreeListViewItemSelectionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Row that was pressed while already selected. It is set only on that path in the press
        /// handler and cleared on every release, so the release handler acts only when press and
        /// release fall on the same selected row.
        /// </summary>
        private TreeListViewItem clickedTreeListViewItem;

        /// <summary>
        /// Context menu taken from a row while colour editing starts, kept so it can be given back
        /// to a row whose menu is null.
        /// </summary>
        private ContextMenu treeListViewItemContextMenu;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += HandleAssociatedObjectMouseLeftButtonUp;
            AssociatedObject.PreviewDragOver += HandleAssociatedPreviewDragOver;
            AssociatedObject.PreviewMouseRightButtonDown += HandleAssociatedObjectMouseRightButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= HandleAssociatedObjectMouseLeftButtonUp;
            AssociatedObject.PreviewMouseRightButtonDown -= HandleAssociatedObjectMouseRightButtonDown;
            AssociatedObject.PreviewDragOver -= HandleAssociatedPreviewDragOver;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "WPF Item Behaviour")]
        private void HandleAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared first so that a press landing elsewhere cannot leave an older row for the
            // release handler to act on.
            clickedTreeListViewItem = null;
            DependencyObject relativeTo = (DependencyObject)e.OriginalSource;
            TreeListViewItem treeListViewItem = relativeTo.FindParent<TreeListViewItem>();
            if (treeListViewItem == null)
            {
                TreeListView treeListView = relativeTo.FindParent<TreeListView>();

                // this deselects all items on disabled tree
                if (treeListView != null)
                {
                    treeListView.SelectedItem = null;

                    // has to deselect individual items - it appears the tree doesn't update its selection itself
                    foreach (ICompositeSessionViewModel rootInTreeView in treeListView.Items.OfType<ICompositeSessionViewModel>())
                    {
                        rootInTreeView.IsEditingColor = false;
                    }
                }
            }
            else if (e.ClickCount == 1)
            {
                if (treeListViewItem.IsSelected)
                {
                    clickedTreeListViewItem = treeListViewItem;

                    // Setting the flag off and on again forces selection-change notifications for
                    // a row that was already selected. Marking the event handled keeps the tree
                    // from applying its own click selection.
                    treeListViewItem.IsSelected = false;
                    treeListViewItem.IsSelected = true;
                    e.Handled = true;
                }
            }
            else
            {
                // Double and other multiple clicks on a row select it without marking the event
                // handled, so the tree still receives it.
                treeListViewItem.IsSelected = true;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "WPF Item Behaviour")]
        private void HandleAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeListViewItem treeListViewItem =
                ((DependencyObject)e.OriginalSource).FindParent<TreeListViewItem>();

            // If we first clicked on the item, we keep the item selected.
            // Otherwise, it knocks you out of multiselect.
            if ((treeListViewItem != null)
                && (treeListViewItem.Equals(clickedTreeListViewItem))
                && (treeListViewItem.IsSelected))
            {
                TreeListView treeListView = treeListViewItem.FindParent<TreeListView>();

                // A lone selection is toggled off, so a second click on the only selected row
                // deselects it.
                if (treeListView.SelectedItems.Count == 1)
                {
                    treeListViewItem.IsSelected = false;
                }
                else
                {
                    treeListView.SelectedItem = treeListViewItem;
                }

                e.Handled = true;
            }

            clickedTreeListViewItem = null;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "WPF Item Behaviour")]
        private void HandleAssociatedObjectMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject relativeTo = (DependencyObject)e.OriginalSource;
            TreeListViewItem treeListViewItem = relativeTo.FindParent<TreeListViewItem>();

            if (treeListViewItem == null)
            {
                TreeListView treeListView = relativeTo.FindParent<TreeListView>();

                if (treeListView == null)
                {
                    return;
                }

                // this deselects all items on disabled tree
                foreach (ICompositeSessionViewModel rootInTreeView in treeListView.Items.OfType<ICompositeSessionViewModel>())
                {
                    rootInTreeView.IsEditingColor = false;
                }

                return;
            }

            // Hit-tests at the pointer position within the row to find which visual was under the
            // right press.
            UIElement hitElement = treeListViewItem.InputHitTest(e.GetPosition(treeListViewItem)) as UIElement;

            if (!(treeListViewItem.DataContext is ICompositeSessionViewModel sessionViewModel))
            {
                return;
            }

            // A Rectangle under the pointer turns on colour editing; the menu is saved if present
            // and removed so it does not open for this press.
            if (hitElement is Rectangle)
            {
                sessionViewModel.IsEditingColor = true;
                e.Handled = true;

                if (treeListViewItem.ContextMenu != null)
                {
                    this.treeListViewItemContextMenu = treeListViewItem.ContextMenu;
                }

                treeListViewItem.ContextMenu = null;
            }
            else
            {
                // Only a row whose menu is null gets the saved one back; a row that still has a
                // menu keeps its own.
                if (treeListViewItem.ContextMenu == null)
                {
                    treeListViewItem.ContextMenu = this.treeListViewItemContextMenu;
                }

                sessionViewModel.IsEditingColor = false;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "WPF Item Behaviour")]
        private void HandleAssociatedPreviewDragOver(object sender, DragEventArgs e)
        {
            DependencyObject relativeTo = (DependencyObject)e.OriginalSource;
            TreeListViewItem treeListViewItem = relativeTo.FindParent<TreeListViewItem>();

            TreeListView treeItem = relativeTo.FindParent<TreeListView>();
            if (treeItem != null)
            {
                // Clears the selection first so the row under the drag becomes the selected one;
                // over empty tree space nothing ends up selected.
                treeItem.SelectedItem = null;
            }

            if (treeListViewItem != null)
            {
                treeListViewItem.IsSelected = true;
            }

            e.Handled = true;
        }
    }
}
