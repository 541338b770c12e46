namespace ZenteRix.Plugins.EventDisplay.View.Behaviours
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    using Microsoft.Xaml.Behaviors;

    using System.ComponentModel;
    using System.Linq;

    using ZenteRix.Plugins.EventDisplay.Interfaces;

    public partial class DataGridBehavior : Behavior<DataGrid>
    {
        #region Dependency Properties

        public static readonly DependencyProperty AutoScrollProperty =
            DependencyProperty.Register(
                nameof(AutoScroll),
                typeof(bool),
                typeof(DataGridBehavior),
                new PropertyMetadata(false));

        /// <summary>
        /// Registered with a null default and not read anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty PauseAndNotifyDataPointChangedProperty = DependencyProperty.Register(
            nameof(PauseAndNotifyDataPointChanged),
            typeof(IEventDataItemViewModel),
            typeof(DataGridBehavior),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DataGridProperty = DependencyProperty.Register(
            nameof(DataGrid),
            typeof(DataGrid),
            typeof(DataGridBehavior),
            new PropertyMetadata(null));

        #endregion

        #region Fields

        private DataGrid dataGrid;

        private ScrollViewer scrollViewer;

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets a value indicating whether the Grid should autoscroll to the last item.
        /// </summary>
        public bool AutoScroll
        {
            get
            {
                return (bool)GetValue(AutoScrollProperty);
            }

            set
            {
                SetValue(AutoScrollProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the event data point to pause.
        /// </summary>
        public IEventDataItemViewModel PauseAndNotifyDataPointChanged
        {
            get
            {
                return (IEventDataItemViewModel)GetValue(PauseAndNotifyDataPointChangedProperty);
            }

            set
            {
                SetValue(PauseAndNotifyDataPointChangedProperty, value);
            }
        }

        public DataGrid DataGrid
        {
            get
            {
                return (DataGrid)GetValue(DataGridProperty);
            }

            set
            {
                SetValue(DataGridProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the scroll is at the end
        /// </summary>
        private bool ScrollBarAtEnd
        {
            get
            {
                // Before the grid has loaded or the scroll viewer is found, it counts as at the
                // end, so the first arriving events still auto-scroll.
                if (this.scrollViewer == null || this.dataGrid == null)
                {
                    return true;
                }

                // In ascending order the newest event is at the bottom, in descending order at the
                // top, so the end to test depends on the sort direction.
                if (this.SortDirection == ListSortDirection.Ascending)
                {
                    // Scroll Bar is at the end if the offset is within 1 of the height of visible rows.
                    return Math.Abs(
                               this.scrollViewer.ScrollableHeight - this.scrollViewer.VerticalOffset) < 1.0;
                }

                // Scroll Bar is at the top
                return this.scrollViewer.VerticalOffset < 1.0;
            }
        }

        /// <summary>
        /// Only the first sort description counts; with none, FirstOrDefault yields a default
        /// struct whose direction is Ascending, and the fallback also gives Ascending.
        /// </summary>
        private ListSortDirection SortDirection
            =>
                this.DataGrid?.Items?.SortDescriptions?
                    .FirstOrDefault()
                    .Direction ?? ListSortDirection.Ascending;

        #endregion

        #region Overrides of Behavior

        protected override void OnAttached()
        {
            base.OnAttached();
            this.SubscribeToEvents();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // OnDetaching can run without a grid attached, so the unsubscribe checks for a null
            // associated object first.
            this.UnsubscribeToEvents();
        }

        #endregion

        #region Private Methods

        private static DataGrid GetDataGrid(DataGridBehavior dataGridBehavior)
        {
            return dataGridBehavior?.dataGrid;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Kept in a field because ScrollBarAtEnd treats a missing grid as being at the end.
            this.dataGrid = (DataGrid)sender;

            // Add to the dependency property after load has been called.
            DataGrid = dataGrid;
            // Unhooked after the first load, so a grid that reloads keeps the same stored grid.
            this.AssociatedObject.Loaded -= this.HandleLoaded;

            //perform initial scroll
            this.HandleSelectionChanged(this.AssociatedObject, null);
        }

        /// <summary>
        /// Scrolls to the item being selected.
        /// </summary>
        /// <remarks>
        /// The <see cref="DataGrid.ScrollIntoView(object)"/> method does not work
        /// when the list is scrolled and filtered. This function confineds the scrolling
        /// behaviour to the method that works.
        /// </remarks>
        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The argument can be null here only if the sender is not a grid; the null-conditional
            // below covers that case.
            DataGrid dataGrid = (DataGrid)sender;

            // With auto-scroll on, the selection is not brought into view, so following the newest
            // event takes priority over the selected row.
            if (!AutoScroll)
            {
                if (dataGrid?.SelectedItem != null)
                {
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);
                }
            }
        }

        private void SubscribeToEvents()
        {
            this.AssociatedObject.Loaded += HandleLoaded;
            this.AssociatedObject.SelectionChanged += HandleSelectionChanged;
            this.AssociatedObject.PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;

            // Subscribes to the default view of ItemsSource, so the sorted view the grid shows is
            // the one whose changes are seen; ItemsSource must already be set when the behaviour
            // attaches.
            var collectionViewSource = CollectionViewSource.GetDefaultView(this.AssociatedObject.ItemsSource);
            // Besides collection changes, sort changes are handled as well, so switching sort
            // direction jumps to the newest event at its new end.
            collectionViewSource.CollectionChanged += this.OnViewCollectionChanged;
            ((INotifyCollectionChanged)collectionViewSource.SortDescriptions).CollectionChanged += this.OnSortingChanged;
        }

        private void UnsubscribeToEvents()
        {
            if (this.AssociatedObject == null)
            {
                return;
            }

            this.AssociatedObject.Loaded -= HandleLoaded;
            this.AssociatedObject.SelectionChanged -= HandleSelectionChanged;
            this.AssociatedObject.PreviewMouseLeftButtonDown -= HandlePreviewMouseLeftButtonDown;

            var collectionViewSource = CollectionViewSource.GetDefaultView(this.AssociatedObject.ItemsSource);
            // The same default view is looked up again, so the handlers are removed only if
            // ItemsSource has not changed since attaching.
            collectionViewSource.CollectionChanged -= this.OnViewCollectionChanged;
            ((INotifyCollectionChanged)collectionViewSource.SortDescriptions).CollectionChanged -= this.OnSortingChanged;
        }

        #endregion

        #region Event Handling

        private void OnSortingChanged(
            object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Only do this if auto-scroll is enabled.
            if (!this.AutoScroll)
            {
                return;
            }

            this.ScrollToLogicalLatest();
        }

        /// <summary>
        /// Called when the view of the collection changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="notifyCollectionChangedEventArgs">
        /// The notify Collection Changed Event Args.
        /// </param>
        private void OnViewCollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Only do this if we are at the bottom of the scroll - which means we are at the latest event
            if (!this.AutoScroll || !this.ScrollBarAtEnd)
            {
                return;
            }

            // Only follows new items when the user is already at the end, so someone who scrolled
            // away from the newest event is not pulled back.
            this.ScrollToLogicalLatest();
        }

        /// <summary>
        /// Scrolls to the latest event, taking the sort and direction into consideration.
        /// </summary>
        private void ScrollToLogicalLatest()
        {
            // Only find the scroll viewer once, as we need to preserve the internal state across the list.
            if (this.scrollViewer == null && VisualTreeHelper.GetChildrenCount(this.AssociatedObject) > 0)
            {
                // Assumes the grid's template has a Decorator as its first visual child, holding
                // the ScrollViewer; with another template no scroll viewer is found and scrolling
                // does nothing.
                var childMessage = VisualTreeHelper.GetChild(this.AssociatedObject, 0) as Decorator;
                if (childMessage != null)
                {
                    this.scrollViewer = childMessage.Child as ScrollViewer;
                }
            }

            if (this.SortDirection == ListSortDirection.Ascending)
            {
                this.scrollViewer?.ScrollToEnd();
            }
            else
            {
                this.scrollViewer?.ScrollToTop();
            }
        }

        #endregion
    }
}
