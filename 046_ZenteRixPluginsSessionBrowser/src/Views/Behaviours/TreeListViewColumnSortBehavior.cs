/*
 * Shows and drives sorting for a TreeListView whose columns carry view models set by the column
 * binding behaviour. Tapping the header of a sortable column sends that column's binding path and
 * a direction to the data context's SetSearchAndFilterProperties and updates the header arrows.
 * The direction starts ascending on a newly tapped column and flips when the same column is tapped
 * again. Whenever the grid's column collection changes, the arrows are re-derived from the data
 * context's SortField and SortDirection, so rebuilt columns show the current sort. Both handlers
 * do nothing unless the DataContext is an IDataSourceSessionSummariesViewModel.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using Microsoft.Xaml.Behaviors;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal sealed class TreeListViewColumnSortBehavior : Behavior<TreeListView>
    {
        public static readonly DependencyProperty ColumnItemViewModelsProperty =
            DependencyProperty.Register(nameof(ColumnItemViewModels), typeof(DeferredNotificationObservableCollection<ISessionBrowserColumnItem>), typeof(TreeListViewColumnSortBehavior),
                new PropertyMetadata(null));

        public DeferredNotificationObservableCollection<ISessionBrowserColumnItem> ColumnItemViewModels
        {
            get { return (DeferredNotificationObservableCollection<ISessionBrowserColumnItem>)GetValue(ColumnItemViewModelsProperty); }
            set { SetValue(ColumnItemViewModelsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.ColumnHeaderTapped += HandleAssociatedObjectColumnHeaderTapped;
            AssociatedObject.Columns.CollectionChanged += HandleAssociatedObjectColumnsChanged;
        }

        private void HandleAssociatedObjectColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!(AssociatedObject.DataContext is IDataSourceSessionSummariesViewModel viewModel))
                return;

            // A column shows the arrow only when its binding path equals SortField; every other
            // column is cleared. Each column here is expected to carry the ViewModel attached
            // value with a Binding, since it is dereferenced.
            foreach (var column in AssociatedObject.Columns)
            {
                if (TreeListViewColumnBindingBehavior.GetViewModel(column).Binding.Path.Path == viewModel.SortField)
                    column.SortDirection = ConvertColumnSortDirectory(viewModel.SortDirection);
                else
                    column.SortDirection = null;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.ColumnHeaderTapped -= HandleAssociatedObjectColumnHeaderTapped;
            AssociatedObject.Columns.CollectionChanged -= HandleAssociatedObjectColumnsChanged;
        }

        /// <summary>
        /// Maps null to null, which means no arrow; any value other than Ascending maps to
        /// Descending.
        /// </summary>
        private static ColumnSortDirection? ConvertColumnSortDirectory(ListSortDirection? direction)
        {
            if (!direction.HasValue)
                return null;

            return direction == ListSortDirection.Ascending ? ColumnSortDirection.Ascending : ColumnSortDirection.Descending;
        }

        private void HandleAssociatedObjectColumnHeaderTapped(object sender, TreeListViewColumnEventArgs e)
        {
            if (!(AssociatedObject.DataContext is IDataSourceSessionSummariesViewModel viewModel))
                return;

            // find the associated view model
            var columnItemViewModel = TreeListViewColumnBindingBehavior.GetViewModel(e.Column);

            if (!columnItemViewModel.IsSortable)
                return;

            ListSortDirection newDirection;

            // This is a reference comparison. A rebuilt column is a new object, so the next tap on
            // it starts ascending again.
            if (e.Column != lastHeaderClicked)
            {
                // no existing sort; ascending
                newDirection = ListSortDirection.Ascending;
            }
            else
            {
                newDirection = lastDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }

            viewModel.SetSearchAndFilterProperties(columnItemViewModel.Binding.Path.Path, newDirection);

            // set the visual indicator
            e.Column.SortDirection = ConvertColumnSortDirectory(newDirection);

            // clear the last header sort
            if (lastHeaderClicked != null && lastHeaderClicked != e.Column)
                lastHeaderClicked.SortDirection = null;

            // set up for the next sort
            lastHeaderClicked = e.Column;
            lastDirection = newDirection;
        }

        /// <summary>
        /// Kept between taps to choose the next direction. lastHeaderClicked starts null, so the
        /// first tap is always ascending.
        /// </summary>
        private ListSortDirection lastDirection;
        private TreeListViewColumn lastHeaderClicked;
    }
}
