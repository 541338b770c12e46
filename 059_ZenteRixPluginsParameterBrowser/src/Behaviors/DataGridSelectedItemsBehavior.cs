using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Microsoft.Xaml.Behaviors;

using ZenteRix.Plugins.ParameterBrowser.ViewModels;

namespace ZenteRix.Plugins.ParameterBrowser.Behaviors
{
    /// <summary>
    /// A behavior for binding a list of selected items in a <see cref="DataGrid"/> to a view model,
    /// since <see cref="DataGrid.SelectedItems"/> is not bindable.
    /// </summary>
    internal sealed class DataGridSelectedItemsBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Get or sets the dependency property <see cref="SelectedItemsProperty"/>.
        /// </summary>
        /// <remarks>
        /// This is intended to mirror the semantics of <see cref="ListView.SelectedItems"/>.
        /// Since <see cref="DataGrid.SelectedItems"/> is not bindable, this is bindable instead.
        /// </remarks>
        public IList<ParameterSetViewModel> SelectedItems
        {
            // Registered to bind two-way by default, so a plain binding writes the selection back
            // to the view model.
            get => (IList<ParameterSetViewModel>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="SelectedItemsProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList<ParameterSetViewModel>), typeof(DataGridSelectedItemsBehavior),
                new FrameworkPropertyMetadata(default(object))
                {
                    BindsTwoWayByDefault = true,
                });

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                AssociatedObject.SelectionChanged -= OnSelectionChanged;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A fresh list is assigned on every change instead of mutating the bound one, so the
            // binding sees a new value. Cast throws if any selected item isn't a
            // ParameterSetViewModel.
            SelectedItems = AssociatedObject.SelectedItems.Cast<ParameterSetViewModel>().ToList();

            // If we have one selected item, we scroll it into view.
            if (SelectedItems != null &&
                SelectedItems.Count == 1)
            {
                var dataGrid = (DataGrid)sender;
                // Only a single selection scrolls; selecting several rows leaves the scroll
                // position alone.
                dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            }
        }
    }
}
