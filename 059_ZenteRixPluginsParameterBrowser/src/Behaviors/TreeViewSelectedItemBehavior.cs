/*
 * Exposes a TreeView's read-only selection as a bindable dependency property. Selection changes in
 * the tree are copied into SelectedItem, and assigning a TreeViewItem to SelectedItem marks that
 * container as selected.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.ParameterBrowser.Behaviors
{
    /// <summary>
    /// A behavior for fixing <see cref="TreeView"/> selection in MVVM scenarios.
    /// </summary>
    /// <seealso href="https://stackoverflow.com/questions/183636/is-there-a-wpf-equivalent-to-the-winforms-treeview-afterselect-event"/>
    internal sealed class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        /// <summary>
        /// Gets or sets the dependency property <see cref="SelectedItemProperty"/>.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="SelectedItemProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(TreeViewSelectedItemBehavior),
                new UIPropertyMetadata(null, OnSelectedItemChanged));

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // AssociatedObject can already be null during detach, so the unsubscribe is guarded.
            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only TreeViewItem containers are acted on. A plain data item assigned through a
            // binding is stored in the property but selects nothing in the tree.
            if (e.NewValue is TreeViewItem item)
            {
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // This assignment also fires OnSelectedItemChanged, which for a data-bound tree
            // receives a data item and so does nothing further.
            SelectedItem = e.NewValue;
        }
    }
}
