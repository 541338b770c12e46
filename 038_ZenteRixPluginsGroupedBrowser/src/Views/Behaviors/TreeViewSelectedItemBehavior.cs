/*
 * Two-way bridge between a TreeView's read-only SelectedItem and a bindable SelectedItem
 * dependency property. User selection in the tree is copied into the property through
 * SelectedItemChanged. When the property is set from outside, the callback selects the matching
 * TreeViewItem. The match is either the value itself, if it is a TreeViewItem, or the first
 * container whose DataContext is the value, found by a depth-first search of the visual tree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.GroupedBrowser.Views.Behaviors
{
    internal sealed class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem",
                                         typeof(object),
                                         typeof(TreeViewSelectedItemBehavior),
                                         new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject is not null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject obj) where T : Visual
        {
            if (obj is not null)
            {
                // Pre-order and depth-first: a match is yielded before its descendants, and the
                // search continues below matches, so nested TreeViewItems are found too.
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = (Visual)VisualTreeHelper.GetChild(obj, i);
                    if (child is T t)
                    {
                        yield return t;
                    }

                    foreach (var childOfChild in FindVisualChildren<T>(child).Where(x => x is not null))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private static TreeViewItem GetTreeViewItem(DependencyObject obj, object item)
        {
            if (obj is null)
            {
                return null;
            }

            // Only items whose containers exist in the visual tree can be found; otherwise the
            // result is null and the selection stays as it was.
            foreach (var child in FindVisualChildren<TreeViewItem>(obj))
            {
                // The comparison is by reference, and the first match in search order wins.
                if (child.DataContext == item)
                {
                    return child;
                }
            }

            return null;
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is TreeViewItem item)
            {
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
            else
            {
                GetTreeViewItem((sender as TreeViewSelectedItemBehavior)?.AssociatedObject, e.NewValue)
                    ?.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Writing the property runs OnSelectedItemChanged again, which sets IsSelected on the
            // container that is already selected.
            SelectedItem = e.NewValue;
        }
    }
}
