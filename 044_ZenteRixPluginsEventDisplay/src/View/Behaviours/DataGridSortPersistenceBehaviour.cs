/*
 * Saves a DataGrid's sort order into an EntityBase value store and reapplies it later. When
 * EntityBase or Enabled changes, AttachEvents subscribes to the ItemsSource's change
 * notifications, and each notification overwrites the stored list under
 * SortDescriptionPersistenceName. AttachSortingLoad reads any saved list and passes it to
 * RestoreSorting. If not every entry matched a column, it listens to the Columns collection and
 * retries on each change. loadAttachIdentifier is replaced on every load attempt so that handlers
 * left from an earlier attempt unsubscribe themselves, and restoreGuid does the same for deferred
 * refreshes. ItemsSource must be an ICollectionView because it is cast directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.EventDisplay.Models;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.EventDisplay.View.Behaviours
{
    internal class DataGridSortPersistenceBehaviour : Behavior<DataGrid>
    {
        /// <summary>
        /// Key under which the sort list is stored in EntityBase; it defaults to
        /// "DataGridSortDescription".
        /// </summary>
        private static readonly DependencyProperty SortDescriptionPersistenceNameProperty =
            DependencyProperty.RegisterAttached(nameof(SortDescriptionPersistenceName), typeof(string), typeof(DataGridSortPersistenceBehaviour),
                new PropertyMetadata("DataGridSortDescription"));

        public string SortDescriptionPersistenceName
        {
            get => (string)GetValue(SortDescriptionPersistenceNameProperty);
            set => SetValue(SortDescriptionPersistenceNameProperty, value);
        }

        private static readonly DependencyProperty EntityBaseProperty =
            DependencyProperty.RegisterAttached(nameof(EntityBase), typeof(EntityBase), typeof(DataGridSortPersistenceBehaviour),
                new PropertyMetadata(null, EntityBaseChanged));

        public EntityBase EntityBase
        {
            get => (EntityBase)GetValue(EntityBaseProperty);
            set => SetValue(EntityBaseProperty, value);
        }

        private static void EntityBaseChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as DataGridSortPersistenceBehaviour)?.OnEntityBaseChanged((EntityBase)args.OldValue, (EntityBase)args.NewValue);
        }

        /// <summary>
        /// Changing from one entity to another detaches and then reattaches, so the new entity's
        /// saved order is loaded. Setting the value to null only detaches.
        /// </summary>
        private void OnEntityBaseChanged(EntityBase oldValue, EntityBase newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            if (oldValue != null)
            {
                DetachEvents();
            }

            if (newValue != null)
            {
                AttachEvents();
            }
        }

        /// <summary>
        /// Defaults to true. It is also checked inside the save and restore paths, so a false value
        /// blocks both even while handlers are still subscribed.
        /// </summary>
        private static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached(nameof(Enabled), typeof(bool), typeof(DataGridSortPersistenceBehaviour),
                new PropertyMetadata(true, EnabledChanged));

        public bool Enabled
        {
            get => GetValue(EnabledProperty) is true;
            set => SetValue(EnabledProperty, value);
        }

        private static void EnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as DataGridSortPersistenceBehaviour)?.OnEnabledChanged((bool)args.OldValue, (bool)args.NewValue);
        }

        private void OnEnabledChanged(bool oldValue, bool newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            if (newValue)
            {
                AttachEvents();
            }
            else
            {
                DetachEvents();
            }
        }

        /// <summary>
        /// Defaults to Partial. Full makes RestoreSorting apply nothing unless every saved entry
        /// finds a column.
        /// </summary>
        private static readonly DependencyProperty RestoreModeProperty =
            DependencyProperty.RegisterAttached(nameof(RestoreMode), typeof(RestoreMode), typeof(DataGridSortPersistenceBehaviour),
                new PropertyMetadata(RestoreMode.Partial));

        public RestoreMode RestoreMode
        {
            get => GetValue(RestoreModeProperty) is RestoreMode restoreMode ? restoreMode : RestoreMode.Partial;
            set => SetValue(RestoreModeProperty, value);
        }

        /// <summary>
        /// Token for the current load attempt. Deferred handlers capture it and give up once it has
        /// changed.
        /// </summary>
        private Guid loadAttachIdentifier = Guid.Empty;
        /// <summary>
        /// Token for the latest scheduled view refresh. Only the most recent one actually
        /// refreshes.
        /// </summary>
        private Guid restoreGuid = Guid.Empty;

        private DataGrid DataGrid => AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            DetachEvents();
        }

        private void AttachEvents()
        {
            // Before OnAttached, AssociatedObject is null, so property changes made during XAML
            // initialisation do nothing.
            if (!Enabled || DataGrid == null)
            {
                return;
            }

            ((ICollectionView)DataGrid.ItemsSource).CollectionChanged += OnCollectionChanged;
            AttachSortingLoad();
        }

        private void AttachSortingLoad()
        {
            if (EntityBase == null)
            {
                return;
            }

            // A new token is issued even when nothing is saved, so older pending column and item
            // handlers become stale.
            loadAttachIdentifier = Guid.NewGuid();

            if (!EntityBase.TryGetValue<List<EventSortDescription>>(SortDescriptionPersistenceName, out var eventSortDescriptions))
            {
                return;
            }

            // True only when every saved entry was matched. Partial or no matches fall through to
            // waiting for the columns to change.
            if (RestoreSorting(eventSortDescriptions))
            {
                return;
            }

            var executionGuid = loadAttachIdentifier;
            // The handler refers to itself through this variable so it can unsubscribe from inside
            // its own body.
            NotifyCollectionChangedEventHandler columnsChangedEventHandler = null;
            columnsChangedEventHandler =
                (sender, args) => AttachSortingLoadColumnChanged(executionGuid, columnsChangedEventHandler, eventSortDescriptions);

            DataGrid.Columns.CollectionChanged += columnsChangedEventHandler;
        }

        private void AttachSortingLoadColumnChanged(Guid executionGuid, NotifyCollectionChangedEventHandler columnsChangedEventHandler, List<EventSortDescription> eventSortDescriptions)
        {
            if (executionGuid != loadAttachIdentifier)
            {
                DataGrid.Columns.CollectionChanged -= columnsChangedEventHandler;
                return;
            }

            // Keeps listening until a column change yields a complete match.
            if (RestoreSorting(eventSortDescriptions))
            {
                DataGrid.Columns.CollectionChanged -= columnsChangedEventHandler;
            }
        }

        private void DetachEvents()
        {
            if (DataGrid == null)
            {
                return;
            }

            ((ICollectionView)DataGrid.ItemsSource).CollectionChanged -= OnCollectionChanged;
        }

        /// <summary>
        /// Runs on every change of the items view. Each sort description gets the header of the
        /// first column whose SortMemberPath equals its PropertyName. A non-string header or no
        /// match gives "".
        /// </summary>
        private void OnCollectionChanged(object s, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (EntityBase == null)
            {
                return;
            }

            if (!Enabled)
            {
                return;
            }

            var eventSortDescriptions = ((ICollectionView)s).SortDescriptions
                .Select(sortDescription => new EventSortDescription
                {
                    PropertyName = sortDescription.PropertyName,
                    Direction = sortDescription.Direction,
                    IsSealed = sortDescription.IsSealed,
                    Title = DataGrid.Columns.FirstOrDefault(col => col.SortMemberPath == sortDescription.PropertyName)?.Header as string ?? ""
                })
                .ToList();

            EntityBase.SetValue(SortDescriptionPersistenceName, eventSortDescriptions);
        }

        /// <summary>
        /// Pairs saved entries with columns, first by SortMemberPath and then by header title for
        /// the columns still unpaired. It reorders the pairs, clears and reapplies the sort, then
        /// refreshes now or once items arrive. It returns true only when every saved entry was
        /// paired, while Partial mode still applies an incomplete match. Example: saved
        /// PropertyName "Time" and Title "Priority", with columns of path "Time" and header
        /// "Priority" but path "Prio". The first pass pairs one column, the title pass pairs the
        /// second, and the sort uses "Prio", the column's current path.
        /// </summary>
        private bool RestoreSorting(List<EventSortDescription> eventSortDescriptions)
        {
            if (eventSortDescriptions == null)
            {
                return false;
            }

            if (!Enabled)
            {
                return false;
            }

            var restorableColumns = DataGrid.Columns
                .Select(col =>
                {
                    var s = eventSortDescriptions.FirstOrDefault(lhpi => lhpi.PropertyName == col.SortMemberPath);
                    return new KeyValuePair<DataGridColumn, EventSortDescription>(col, s);
                })
                .Where(pair => pair.Value != null)
                .ToList();

            // The title fallback only runs when the first pass left entries unmatched.
            if (restorableColumns.Count != eventSortDescriptions.Count)
            {
                restorableColumns.AddRange(
                    DataGrid.Columns.Select(col =>
                    {
                        EventSortDescription s = null;
                        if (!restorableColumns.Any(pair => Equals(pair.Key, col)))
                        {
                            s = eventSortDescriptions.FirstOrDefault(lhpi => lhpi.Title == (col.Header as string ?? ""));
                        }
                        return new KeyValuePair<DataGridColumn, EventSortDescription>(col, s);
                    })
                        .Where(pair => pair.Value != null)
                    );

                if (RestoreMode == RestoreMode.Full)
                {
                    if (restorableColumns.Count != eventSortDescriptions.Count)
                    {
                        return false;
                    }
                }
            }

            // Sorts the pairs by their position in the saved list, so the first saved entry
            // becomes the primary sort key.
            restorableColumns = restorableColumns
                .OrderBy(pair => eventSortDescriptions.IndexOf(pair.Value))
                .ToList();

            // Clears every column's SortDirection as well, so header arrows show only the restored
            // columns.
            DataGrid.Items.SortDescriptions.Clear();
            foreach (var col in DataGrid.Columns)
            {
                col.SortDirection = null;
            }

            foreach (var pair in restorableColumns)
            {
                var sortDesc = pair.Value;
                var column = pair.Key;

                DataGrid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, sortDesc.Direction));
                column.SortDirection = sortDesc.Direction;
            }

            var collectionView = CollectionViewSource.GetDefaultView(DataGrid.ItemsSource);
            // An empty grid cannot be refreshed usefully, so the refresh waits for the first
            // change of the default view.
            if (DataGrid.Items.Count > 0)
            {
                RefreshSorting(collectionView);
            }
            else
            {
                var executionGuid = loadAttachIdentifier;
                NotifyCollectionChangedEventHandler ncceEventHandler = null;
                ncceEventHandler = (s, e) => InvokeSort(executionGuid, collectionView, ncceEventHandler);
                collectionView.CollectionChanged += ncceEventHandler;
            }

            return restorableColumns.Count == eventSortDescriptions.Count;
        }

        /// <summary>
        /// A one-shot handler that unsubscribes on every call and refreshes only if no newer load
        /// attempt has started.
        /// </summary>
        private void InvokeSort(Guid executionGuid, ICollectionView collectionView, NotifyCollectionChangedEventHandler ncceEventHandler)
        {
            if (executionGuid != loadAttachIdentifier)
            {
                collectionView.CollectionChanged -= ncceEventHandler;
                return;
            }
            collectionView.CollectionChanged -= ncceEventHandler;
            RefreshSorting(collectionView);
        }

        /// <summary>
        /// Defers Refresh to ApplicationIdle on the calling thread's dispatcher. Each call replaces
        /// restoreGuid, so a burst of calls ends in one refresh.
        /// </summary>
        private void RefreshSorting(ICollectionView view)
        {
            var restoreTracker = Guid.NewGuid();
            restoreGuid = restoreTracker;

            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                if (restoreGuid != restoreTracker)
                {
                    return;
                }
                view.Refresh();
            }, DispatcherPriority.ApplicationIdle);
        }
    }
}
