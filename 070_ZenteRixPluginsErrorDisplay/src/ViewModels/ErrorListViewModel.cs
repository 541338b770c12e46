/*
 * Keeps one collection of error item view models for all sessions and shows it through two sorted
 * views, Unmasked and Masked. The views hold only the current SessionKey's items, split by
 * IsMasked and narrowed by search text and lap scope. Update batches are buffered for 500 ms,
 * merged per session and error name, and applied on the dispatcher under a write lock. Mask state
 * comes from the filter provider's grouped filters for the registered scope identity, and masking
 * selected items sends their event ids back. HandleUpdate and ApplyFilter read the filters set by
 * RegisterDisplayForErrorFilters, so it should run before updates arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Timers;
using ITimer = ZenteRix.Api.Timers.ITimer;
using ZenteRix.Plugins.ErrorDisplay.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ErrorDisplay.ViewModels
{
    internal sealed class ErrorListViewModel : DisposableBindableBase
    {
        /// <summary>
        /// One sort description shared by both views, keyed on each item's FirstTimestamp property
        /// in the direction given here.
        /// </summary>
        private static readonly SortDescription SortByTimeDescending = new SortDescription("FirstTimestamp", ListSortDirection.Ascending);

        /// <summary>
        /// Sessions whose errors are still loading. IsBusy only checks whether the currently shown
        /// SessionKey is in this set.
        /// </summary>
        private readonly HashSet<CompositeSessionKey> busySessions = new HashSet<CompositeSessionKey>();
        /// <summary>
        /// Guards the errors collection: adding and removing items takes the write lock, and
        /// walking the items takes the read lock. Recursion is allowed, so a thread that already
        /// holds the lock can enter it again.
        /// </summary>
        private readonly ReaderWriterLockSlim errorsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly IErrorFilterProvider errorFilterProvider;
        private readonly ErrorItemViewModelFactory errorItemViewModelFactory;
        private readonly ObservableCollection<ErrorItemViewModel> errors;
        private readonly CollectionViewSource maskedCollectionViewSource;
        private readonly ITimer refreshTimer;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly CollectionViewSource unmaskedCollectionViewSource;
        /// <summary>
        /// Receives every Update call. The constructor's pipeline groups these into 500 ms batches
        /// before HandleUpdate sees them.
        /// </summary>
        private readonly Subject<KeyValuePair<CompositeSessionKey, System.Collections.Immutable.IImmutableList<ErrorData>>> updateSubject = new Subject<KeyValuePair<CompositeSessionKey, System.Collections.Immutable.IImmutableList<ErrorData>>>();

        /// <summary>
        /// Maps a group name to the set of masked event ids for this scope. It is null until
        /// RegisterDisplayForErrorFilters or a filter-change event assigns it. An empty map means
        /// nothing is masked.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> currentErrorFilters;
        private CurrentLapTime currentTime;
        private bool filterIsApplied;
        private bool filterIsSyncedToGlobal;
        private bool isBusy;
        /// <summary>
        /// Set by RefreshScope and cleared in the timer callback, which can run on different
        /// threads. Several requests within one tick collapse into a single refresh.
        /// </summary>
        private volatile bool refreshPending;
        /// <summary>
        /// Id this display registered with the filter provider. Filter-change events that carry any
        /// other non-empty id are ignored.
        /// </summary>
        private string scopeIdentity;
        private string searchText;

        public ErrorListViewModel(
            IDispatcherSchedulerProvider schedulerProvider,
            ITimerFactory timerFactory,
            IErrorFilterProvider errorFilterProvider,
            ErrorItemViewModelFactory errorItemViewModelFactory)
        {
            this.schedulerProvider = schedulerProvider;
            this.errorItemViewModelFactory = errorItemViewModelFactory;
            this.errorFilterProvider = errorFilterProvider;

            errors = new ObservableCollection<ErrorItemViewModel>();

            UsingResetPerLapConfiguration = false;

            // Both views wrap the same collection but apply opposite IsMasked tests, so any item
            // appears in at most one of them.
            unmaskedCollectionViewSource = new CollectionViewSource { Source = errors };
            Unmasked = unmaskedCollectionViewSource.View;
            unmaskedCollectionViewSource.SortDescriptions.Add(SortByTimeDescending);

            maskedCollectionViewSource = new CollectionViewSource { Source = errors };
            Masked = maskedCollectionViewSource.View;
            maskedCollectionViewSource.SortDescriptions.Add(SortByTimeDescending);

            Unmasked.Filter = FilterUnmasked;
            Masked.Filter = FilteMasked;

            ClearSearchCommand = new DelegateCommand(ClearSearch, CanClearSearch);
            MaskSelectedCommand = new DelegateCommand(MaskSelected, CanMaskSelected);
            UnmaskSelectedCommand = new DelegateCommand(UnmaskSelected, CanUnmaskSelected);

            // Collects Update calls into 500 ms windows and drops empty windows. HandleUpdate
            // therefore runs at most once per window, and only when something arrived.
            updateSubject
                .Buffer(TimeSpan.FromMilliseconds(500))
                .Where(items => items.Count > 0)
                .Subscribe(HandleUpdate);

            // Polling timer that lets any number of RefreshScope calls between ticks be served by
            // one dispatcher refresh per 500 ms tick.
            refreshTimer = timerFactory.Create(TimeSpan.FromMilliseconds(500).ToNanoseconds(), false);
            refreshTimer.Elapsed += RefreshScopeTimerOnElapsed;
            refreshTimer.Enabled = true;

            SubscribeToEvents();
        }

        public ICommand ClearSearchCommand { get; private set; }

        public CurrentLapTime CurrentTime
        {
            get { return currentTime; }

            // The new time is pushed to every item and stored on the dispatcher. The getter keeps
            // returning the old value until that scheduled work has run.
            set
            {
                Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    using (ReadLock())
                    {
                        foreach (var item in errors)
                        {
                            item.CurrentTime = value;
                        }

                        currentTime = value;

                        OnPropertyChanged(nameof(CurrentTime));
                    }
                });
            }
        }

        public bool FilterIsApplied
        {
            get { return filterIsApplied; }
            set
            {
                if (SetProperty(ref filterIsApplied, value, nameof(FilterIsApplied)))
                {
                    OnPropertyChanged(nameof(FilterIsApplied));
                }
            }
        }

        public bool FilterIsSyncedToGlobal
        {
            get { return filterIsSyncedToGlobal; }
            set
            {
                if (SetProperty(ref filterIsSyncedToGlobal, value, nameof(FilterIsSyncedToGlobal)))
                {
                    OnPropertyChanged(nameof(FilterIsSyncedToGlobal));
                }
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }

            private set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                }
            }
        }

        public ICollectionView Masked { get; }

        public ICommand MaskSelectedCommand { get; private set; }

        public string SearchText
        {
            get { return searchText; }

            // A changed search clears every selection before refreshing, so a mask or unmask
            // command cannot act on items the new search hides. Assigning the same text does
            // nothing.
            set
            {
                if (searchText != value)
                {
                    searchText = value;
                    OnPropertyChanged(nameof(SearchText));
                    UnselectAll();
                    Unmasked.Refresh();
                    Masked.Refresh();
                }
            }
        }

        public int SelectedTabIndex { get; set; }

        public CompositeSessionKey SessionKey { get; set; }

        public ICollectionView Unmasked { get; }

        public ICommand UnmaskSelectedCommand { get; private set; }

        public bool UsingResetPerLapConfiguration { get; set; }

        /// <summary>
        /// An empty session key no longer equals the keys of loaded sessions, so both view filters
        /// reject those items on the next refresh. The empty lap time is also pushed to every item.
        /// </summary>
        public void HideAll()
        {
            SessionKey = CompositeSessionKey.Empty;
            CurrentTime = CurrentLapTime.Empty;
        }

        /// <summary>
        /// Only raises the flag. RefreshScopeTimerOnElapsed performs the refresh on its next tick.
        /// </summary>
        public void RefreshScope()
        {
            refreshPending = true;
        }

        /// <summary>
        /// Registers the id with the provider first, then reads that id's grouped filters.
        /// FilterIsApplied becomes true when any group has an entry. Items already in the grid are
        /// not re-masked here; that happens on the next filter change, or on an update while
        /// filters are non-empty.
        /// </summary>
        public void RegisterDisplayForErrorFilters(string displayIdentity)
        {
            scopeIdentity = displayIdentity;
            errorFilterProvider.RegisterGroupedFiltersId(scopeIdentity);

            var errorFiltersResult = errorFilterProvider.GetGroupedFiltersToUseFor(scopeIdentity);
            currentErrorFilters = errorFiltersResult.GroupIdsToFilters;
            FilterIsApplied = currentErrorFilters.Count > 0;
            FilterIsSyncedToGlobal = errorFiltersResult.SyncedToGlobal;
        }

        /// <summary>
        /// Removing the items is scheduled on the dispatcher under the write lock, but the busy
        /// mark is cleared right away. IsBusy can therefore change before the items disappear from
        /// the grid.
        /// </summary>
        public void RemoveSession(CompositeSessionKey key)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                using (WriteLock())
                {
                    errors.RemoveAll(e => e.SessionKey == key);
                }
            });

            busySessions.Remove(key);
            RecalculateIsBusy();
        }

        /// <summary>
        /// Because busy sessions are kept in a set, a session marked loading twice is cleared by a
        /// single call here.
        /// </summary>
        public void SetErrorsLoaded(CompositeSessionKey key)
        {
            busySessions.Remove(key);
            RecalculateIsBusy();
        }

        /// <summary>
        /// Adding a session that is already present leaves the set unchanged. IsBusy turns true
        /// only if this key is the one being shown.
        /// </summary>
        public void SetErrorsLoading(CompositeSessionKey key)
        {
            busySessions.Add(key);
            RecalculateIsBusy();
        }

        /// <summary>
        /// Returns at once. The pair is batched and merged by the subject pipeline before it
        /// reaches the collection.
        /// </summary>
        public void Update(CompositeSessionKey key, System.Collections.Immutable.IImmutableList<ErrorData> updatedErrors)
        {
            updateSubject.OnNext(new KeyValuePair<CompositeSessionKey, System.Collections.Immutable.IImmutableList<ErrorData>>(key, updatedErrors));
        }

        /// <summary>
        /// Clearing refreshPending first means a tick that fires before the timer is disposed finds
        /// nothing to do. Unsubscribing stops filter-change events from reaching this instance.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            refreshPending = false;
            refreshTimer.TryDispose();
            UnsubscribeToEvents();
        }

        /// <summary>
        /// Keeps the first ErrorData seen for each session and name, and copies every later one's
        /// TimeStamp and StatusTimeseries onto it. For example, a batch of (S1, [A at t1]) and (S1,
        /// [A at t2, B at t3]) yields (S1, A) carrying t2 and (S1, B) carrying t3. The last update
        /// in the batch wins for those two fields.
        /// </summary>
        private static Dictionary<Tuple<CompositeSessionKey, string>, ErrorData> AggregateErrors(ICollection<KeyValuePair<CompositeSessionKey, System.Collections.Immutable.IImmutableList<ErrorData>>> updates)
        {
            var aggregatedErrors = new Dictionary<Tuple<CompositeSessionKey, string>, ErrorData>(updates.Count);

            foreach (var update in updates)
            {
                foreach (var sessionError in update.Value)
                {
                    var key = Tuple.Create(update.Key, sessionError.Name);

                    if (!aggregatedErrors.TryGetValue(key, out var aggregatedError))
                    {
                        aggregatedErrors.Add(key, sessionError);
                    }
                    else
                    {
                        aggregatedError.TimeStamp = sessionError.TimeStamp;
                        aggregatedError.StatusTimeseries = sessionError.StatusTimeseries;
                    }
                }
            }

            return aggregatedErrors;
        }

        /// <summary>
        /// Recomputes every item's IsMasked from currentErrorFilters and clears all selections. For
        /// example, with filters {Engine: {E12}}, "E12 Overheat" in group Engine is masked, "E13
        /// Low" in Engine is unmasked, and any item in group Brakes is unmasked. An empty grid
        /// returns before the filters are read.
        /// </summary>
        private void ApplyFilter()
        {
            if (errors.Count == 0)
            {
                return;
            }

            // With no filter groups at all, every item is unmasked, whatever its group or id.
            var shouldNotMaskAnyErrors = currentErrorFilters.Count == 0;
            var isRefreshingRequired = false;

            using (ReadLock())
            {
                foreach (var errorInGrid in errors)
                {
                    errorInGrid.IsSelected = false;

                    // there are no event based filters applied so reset mask flag
                    if (shouldNotMaskAnyErrors)
                    {
                        UpdateMaskFlag(errorInGrid, false, ref isRefreshingRequired);

                        continue;
                    }

                    // Items whose name yields an empty event id skip the group check and keep
                    // their current mask state.
                    var eventId = GetEventId(errorInGrid.Name);

                    if (string.IsNullOrEmpty(eventId))
                    {
                        continue;
                    }

                    // A group with no filter entry is unmasked. When a group is filtered, the
                    // flag follows whether the id is in that group's filters.
                    if (!currentErrorFilters.TryGetValue(errorInGrid.GroupName, out var filteredErrorIds))
                    {
                        UpdateMaskFlag(errorInGrid, false, ref isRefreshingRequired);
                    }
                    else
                    {
                        UpdateMaskFlag(errorInGrid, filteredErrorIds.Contains(eventId), ref isRefreshingRequired);
                    }
                }
            }

            // The views refresh only when at least one item actually changed its mask state.
            if (!isRefreshingRequired)
            {
                return;
            }

            RefreshGrid();
        }

        private bool CanClearSearch()
        {
            return !string.IsNullOrWhiteSpace(searchText);
        }

        /// <summary>
        /// Masking is disabled while tab 1 is selected, and unmasking while tab 0 is; any other
        /// index allows both.
        /// </summary>
        private bool CanMaskSelected()
        {
            return SelectedTabIndex != 1;
        }

        private bool CanUnmaskSelected()
        {
            return SelectedTabIndex != 0;
        }

        private void ClearSearch()
        {
            SearchText = string.Empty;
        }

        /// <summary>
        /// Accepts an item only if it belongs to the shown session, is masked, fits the lap scope
        /// and matches the search text. FilterUnmasked is identical except for the IsMasked test.
        /// </summary>
        private bool FilteMasked(object obj)
        {
            var errorInGrid = (ErrorItemViewModel)obj;
            return errorInGrid.SessionKey == SessionKey &&
                   errorInGrid.IsMasked &&
                   MatchesConfigurationScope(errorInGrid) &&
                   errorInGrid.Matches(searchText);
        }

        /// <summary>
        /// The cast throws on any other type. That cannot happen here, because both views wrap the
        /// errors collection.
        /// </summary>
        private bool FilterUnmasked(object obj)
        {
            var errorInGrid = (ErrorItemViewModel)obj;
            return errorInGrid.SessionKey == SessionKey &&
                   !errorInGrid.IsMasked &&
                   MatchesConfigurationScope(errorInGrid) &&
                   errorInGrid.Matches(searchText);
        }

        /// <summary>
        /// Takes the text before the first space as the event id, so "E12 Overheat" gives "E12". If
        /// the name starts with a space or is empty, the first piece is empty and the whole name is
        /// returned as is. A null name throws from Split.
        /// </summary>
        private static string GetEventId(string errorName)
        {
            // not sure if this solution will always work, for example if another error formatting is used or errors are also grouped by any other info
            var eventId = errorName;
            var splittedErrorName = errorName.Split(' ');

            if (splittedErrorName.Length > 0 && splittedErrorName[0].Length > 0)
            {
                eventId = splittedErrorName[0];
            }

            return eventId;
        }

        /// <summary>
        /// An empty FilterId counts as a change for every display; any other id must equal this
        /// display's scopeIdentity. Unlike HandleUpdate, this always reapplies the filters, which
        /// unmasks everything when the new filters are empty.
        /// </summary>
        private void HandleErrorFilterChanged(object sender, Api.Data.Filter.FilteredArgs e)
        {
            if (e.FilterId != string.Empty && e.FilterId != scopeIdentity)
            {
                return;
            }

            var errorFiltersResult = errorFilterProvider.GetGroupedFiltersToUseFor(scopeIdentity);
            currentErrorFilters = errorFiltersResult.GroupIdsToFilters;
            FilterIsApplied = currentErrorFilters.Count > 0;
            FilterIsSyncedToGlobal = errorFiltersResult.SyncedToGlobal;

            ApplyFilter();
        }

        /// <summary>
        /// Merges the batch off the dispatcher. Then, on the dispatcher, it matches each merged
        /// entry to an existing item by session and name: matches get the new timestamp and status
        /// series, and the rest become new items built for the current lap time. The lookup is
        /// rebuilt from errors inside the write lock for each batch, so it matches the collection.
        /// Filtering is reapplied only when filters exist.
        /// </summary>
        private void HandleUpdate(IList<KeyValuePair<CompositeSessionKey, System.Collections.Immutable.IImmutableList<ErrorData>>> updates)
        {
            var aggregatedErrors = AggregateErrors(updates);

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                using (WriteLock())
                {
                    var viewModelLookup = errors.ToDictionary(vm => Tuple.Create(vm.SessionKey, vm.Name));

                    foreach (var aggregatedError in aggregatedErrors)
                    {
                        if (viewModelLookup.TryGetValue(aggregatedError.Key, out var viewModel))
                        {
                            viewModel.UpdateTimeSeries(
                                aggregatedError.Value.TimeStamp,
                                aggregatedError.Value.StatusTimeseries.Select(kvp => new ErrorTimeSeriesItem(kvp.Key, kvp.Value)));
                        }
                        else
                        {
                            errors.Add(errorItemViewModelFactory.Create(aggregatedError.Key.Item1, aggregatedError.Value, CurrentTime));
                        }
                    }
                }

                if (currentErrorFilters.Count > 0)
                {
                    ApplyFilter();
                }
            });
        }

        /// <summary>
        /// Acts only on selected items that are not yet in the target state: selected unmasked
        /// items when isMask is true, selected masked ones when it is false. Each one's event id
        /// joins a set under its GroupName, its flag is flipped and its selection cleared.
        /// Selecting "E12 Overheat" and "E12 Low" in group Engine yields {Engine: {E12}}.
        /// </summary>
        private void MaskOrUnmaskErrors(bool isMask)
        {
            var errorIds = new Dictionary<string, ISet<string>>();

            using (ReadLock())
            {
                foreach (var errorInGrid in errors)
                {
                    if (!errorInGrid.IsSelected || errorInGrid.IsMasked != !isMask)
                    {
                        continue;
                    }

                    if (!errorIds.TryGetValue(errorInGrid.GroupName, out var mask))
                    {
                        mask = new HashSet<string>();
                        errorIds.Add(errorInGrid.GroupName, mask);
                    }

                    var eventId = GetEventId(errorInGrid.Name);
                    mask.Add(eventId);

                    errorInGrid.IsMasked = isMask;
                    errorInGrid.IsSelected = false;
                }
            }

            UpdateMaskOrUnmaskIds(isMask, errorIds);

            // An empty map means no item changed, so the provider is not called and the views are
            // not refreshed.
            if (errorIds.Count > 0)
            {
                RefreshGrid();
            }
        }

        private void MaskSelected()
        {
            MaskOrUnmaskErrors(true);
        }

        /// <summary>
        /// When reset-per-lap mode is off, every item fits. Otherwise an item needs current status
        /// or one of the two within-lap flags.
        /// </summary>
        private bool MatchesConfigurationScope(ErrorItemViewModel error)
        {
            return !UsingResetPerLapConfiguration
                || error.Status == DisplayErrorStatus.Current
                || error.ErrorIsLoggedAndCurrentTimeIsWithinLap
                || error.ErrorIsForthcomingAndTimeIsWithinLap;
        }

        /// <summary>
        /// Returns a disposable that exits the read lock, so a using block releases it even when
        /// its body throws. Each returned object must be disposed exactly once.
        /// </summary>
        private IDisposable ReadLock()
        {
            errorsLock.EnterReadLock();
            return Disposable.Create(() => errorsLock.ExitReadLock());
        }

        /// <summary>
        /// Only the displayed session counts; other sessions that are still loading do not make the
        /// view busy.
        /// </summary>
        private void RecalculateIsBusy()
        {
            IsBusy = busySessions.Contains(SessionKey);
        }

        /// <summary>
        /// Re-runs both view filters and sorts, so items whose mask, session or search result
        /// changed move to the right view.
        /// </summary>
        private void RefreshGrid()
        {
            Unmasked.Refresh();
            Masked.Refresh();
        }

        /// <summary>
        /// Checks and clears the flag inside the timer callback, then schedules the actual refresh
        /// on the dispatcher, where the views live.
        /// </summary>
        private void RefreshScopeTimerOnElapsed(object sender, TimerEventArgs timerEventArgs)
        {
            if (!refreshPending)
            {
                return;
            }

            refreshPending = false;

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                Unmasked.Refresh();
                Masked.Refresh();
            });
        }

        /// <summary>
        /// Paired with UnsubscribeToEvents in disposal, so the provider releases this instance's
        /// handler.
        /// </summary>
        private void SubscribeToEvents()
        {
            errorFilterProvider.NewFiltersAvailable += HandleErrorFilterChanged;
        }

        private void UnmaskSelected()
        {
            MaskOrUnmaskErrors(false);
        }

        private void UnselectAll()
        {
            using (ReadLock())
            {
                foreach (var errorInGrid in errors)
                {
                    errorInGrid.IsSelected = false;
                }
            }
        }

        private void UnsubscribeToEvents()
        {
            errorFilterProvider.NewFiltersAvailable -= HandleErrorFilterChanged;
        }

        /// <summary>
        /// Writes the flag only when it differs and then sets isRefreshingRequired. The caller can
        /// therefore refresh once after its loop instead of once per item. An unchanged flag leaves
        /// the ref argument as it was.
        /// </summary>
        private static void UpdateMaskFlag(ErrorItemViewModel error, bool maskStatus, ref bool isRefreshingRequired)
        {
            if (error.IsMasked == maskStatus)
            {
                return;
            }

            error.IsMasked = maskStatus;
            isRefreshingRequired = true;
        }

        /// <summary>
        /// Sends nothing for an empty map. Otherwise the grouped ids go to the provider under this
        /// display's scopeIdentity, to MaskIds or UnmaskIds depending on isMask.
        /// </summary>
        private void UpdateMaskOrUnmaskIds(bool isMask, Dictionary<string, ISet<string>> errorIds)
        {
            if (errorIds.Count <= 0)
            {
                return;
            }

            if (isMask)
            {
                errorFilterProvider.MaskIds(scopeIdentity, errorIds);
            }
            else
            {
                errorFilterProvider.UnmaskIds(scopeIdentity, errorIds);
            }
        }

        /// <summary>
        /// Same pattern as ReadLock, but with the exclusive lock. In this class it wraps the places
        /// that add or remove items.
        /// </summary>
        private IDisposable WriteLock()
        {
            errorsLock.EnterWriteLock();
            return Disposable.Create(() => errorsLock.ExitWriteLock());
        }
    }
}
