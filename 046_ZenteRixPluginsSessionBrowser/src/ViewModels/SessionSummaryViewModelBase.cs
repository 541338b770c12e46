/*
 * Serves as the base for a session row in the browser tree. It exposes summary fields as nullable
 * or empty-defaulted properties, plus a string indexer that grid columns can bind by name.
 * Assigning SessionSummary moves the refresh handler to the new summary and raises notifications.
 * Bursts of refresh events are collapsed into one dispatcher call to OnSessionSummaryUpdated.
 * Changes to Children keep each child's Level one deeper than this row and re-raise HasChildren.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Signals;
using SELNEVO.Core;
using SELNEVO.Core.Extensions;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal class SessionSummaryViewModelBase : DisposableBindableBaseWithIndexer, IHierarchicalItem, ISelectable
    {
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private string identifier;
        private bool isAssociate;
        private bool isExpanded;
        private bool isLoading;
        private bool isPendingRefresh;
        private bool isRemoving;
        private bool isSelected;
        private ISessionSummary sessionSummary;
        private string versionString;

        /// <summary>
        /// Only the identifier is copied here. The summary is neither stored nor subscribed to
        /// until SessionSummary is assigned.
        /// </summary>
        protected SessionSummaryViewModelBase(ISignalBus signalBus, ISessionSummary sessionSummary, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            Children = new DeferredNotificationObservableCollection<IHierarchicalItem>();
            identifier = sessionSummary?.Identifier;
            SubscribeToEvents();
        }

        /// <summary>
        /// Maps column names to values. The listed names return their typed properties, "Fastest
        /// Lap" (with a space) returns FastestLap, and any other name is looked up in the summary's
        /// Properties. For example, this["LapCount"] gives the lap count, while this["Notes"] gives
        /// Properties["Notes"], or null when that key is absent or there is no summary.
        /// </summary>
        public virtual object this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case nameof(LapCount):
                        return LapCount;
                    case nameof(TimeOfRecording):
                        return TimeOfRecording;
                    case nameof(SessionKey):
                        return SessionKey;
                    case nameof(StartTime):
                        return StartTime;
                    case nameof(EndTime):
                        return EndTime;
                    case nameof(SessionType):
                        return SessionType;
                    case nameof(FriendlyName):
                        return FriendlyName;
                    case nameof(DataSourceRoot):
                        return DataSourceRoot;
                    case nameof(VersionString):
                        return VersionString;
                    case "Fastest Lap":
                        return FastestLap;
                    default:
                        return SessionSummary != null && SessionSummary.Properties.TryGetValue(propertyName, out object value)
                            ? value
                            : null;
                }
            }
        }

        public DeferredNotificationObservableCollection<IHierarchicalItem> Children { get; }

        /// <summary>
        /// An end time of 0 counts as not set and yields null, just as StartTime does.
        /// </summary>
        public virtual long? EndTime
        {
            get
            {
                if (SessionSummary == null || SessionSummary.EndTime == 0)
                {
                    return null;
                }

                return SessionSummary.EndTime;
            }
        }

        public virtual bool HasChildren
        {
            get
            {
                return Children.Any();
            }
        }

        public virtual string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                SetProperty(ref identifier, value);
            }
        }

        public virtual string IdentifierHint { get => Identifier; }

        public bool IsAssociate
        {
            get => isAssociate;
            set => SetProperty(ref isAssociate, value);
        }

        public virtual bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public bool IsRemoving
        {
            get => isRemoving;
            set => SetProperty(ref isRemoving, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public virtual int? LapCount
        {
            get
            {
                // Null when there is no summary or its Laps collection is null.
                return SessionSummary?.Laps?.Count;
            }
        }

        public int Level { get; set; }

        public SessionKey SessionKey
        {
            get
            {
                // Falls back to SessionKey.Empty when there is no summary. The properties view
                // model treats that key as read-only.
                return SessionSummary?.Key ?? SessionKey.Empty;
            }
        }

        public ISessionSummary SessionSummary
        {
            get => sessionSummary;
            // The handler is always detached from the current summary before being attached again,
            // so reassigning the same instance still leaves exactly one subscription. The
            // SessionSummary notification is raised only for a new non-null value, but
            // OnSessionSummaryUpdated also runs when the summary is cleared to null.
            internal set
            {
                if (sessionSummary != null)
                {
                    sessionSummary.SessionSummaryRefreshed -= HandleSessionSummaryRefreshed;
                }

                if (sessionSummary != value)
                {
                    sessionSummary = value;

                    if (sessionSummary != null)
                    {
                        OnPropertyChanged(nameof(SessionSummary));
                    }

                    OnSessionSummaryUpdated();
                }

                if (sessionSummary != null)
                {
                    sessionSummary.SessionSummaryRefreshed += HandleSessionSummaryRefreshed;
                }

                // Runs even when the same instance is assigned again, so a changed identifier on
                // that summary is picked up, and it becomes null when the summary is cleared.
                Identifier = value?.Identifier;
            }
        }

        public string FriendlyName
        {
            get
            {
                // A missing key or a null value yields an empty string, and any other value is
                // shown through ToString. DataSourceRoot and FastestLap follow the same pattern.
                if (SessionSummary == null || !SessionSummary.Properties.ContainsKey("FriendlyName") ||
                    SessionSummary.Properties["FriendlyName"] == null)
                {
                    return string.Empty;
                }

                return SessionSummary.Properties["FriendlyName"].ToString();
            }
        }

        public string DataSourceRoot
        {
            get
            {
                if (SessionSummary == null || !SessionSummary.Properties.ContainsKey("DataSourceRoot") ||
                    SessionSummary.Properties["DataSourceRoot"] == null)
                {
                    return string.Empty;
                }

                return SessionSummary.Properties["DataSourceRoot"].ToString();
            }
        }

        public virtual string FastestLap
        {
            get
            {
                if (SessionSummary == null || !SessionSummary.Properties.ContainsKey("Fastest Lap") ||
                    SessionSummary.Properties["Fastest Lap"] == null)
                {
                    return string.Empty;
                }

                return SessionSummary.Properties["Fastest Lap"].ToString();
            }
        }

        public string SessionType
        {
            get
            {
                return SessionSummary?.SessionType;
            }
        }

        public virtual long? StartTime
        {
            get
            {
                if (SessionSummary == null || SessionSummary.StartTime == 0)
                {
                    return null;
                }

                return SessionSummary.StartTime;
            }
        }

        public DateTime? TimeOfRecording
        {
            get
            {
                // DateTime.MinValue or earlier counts as not recorded and yields null.
                if (SessionSummary != null && SessionSummary.TimeOfRecording > DateTime.MinValue)
                {
                    return SessionSummary.TimeOfRecording;
                }

                return null;
            }
        }

        public virtual string VersionString
        {
            get => versionString;
            set => SetProperty(ref versionString, value);
        }

        /// <summary>
        /// Detaches the Children handler and the refresh handler, then drops the summary reference.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();

            if (sessionSummary != null)
            {
                sessionSummary.SessionSummaryRefreshed -= HandleSessionSummaryRefreshed;
            }

            sessionSummary = null;
        }

        /// <summary>
        /// Every child is renumbered on each change, not only the added ones, by iterating a copy
        /// of Children. For example, a parent at Level 1 gives all its children Level 2.
        /// </summary>
        protected virtual void HandleChildrenOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            foreach (IHierarchicalItem child in Children.ToList())
            {
                child.Level = Level + 1;
            }
            OnPropertyChanged(nameof(HasChildren));
        }

        protected virtual void OnSessionIdentifierChanged(string newIdentifier)
        {
            Identifier = newIdentifier;
            OnPropertyChanged(nameof(Identifier));
        }

        /// <summary>
        /// Raises a change notification under this method's own name. Derived types can override it
        /// to react when summary data changes.
        /// </summary>
        protected virtual void OnSessionSummaryUpdated()
        {
            OnPropertyChanged(nameof(OnSessionSummaryUpdated));
        }

        /// <summary>
        /// The flag is set on the first refresh, and later refreshes are ignored until the
        /// scheduled call has run and cleared it. For example, three refreshes raised before the
        /// dispatcher runs produce a single OnSessionSummaryUpdated.
        /// </summary>
        private void HandleSessionSummaryRefreshed(object sender, EventArgs e)
        {
            if (isPendingRefresh)
            {
                return;
            }

            isPendingRefresh = true;

            dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
            {
                OnSessionSummaryUpdated();
                isPendingRefresh = false;
            });
        }

        private void SubscribeToEvents()
        {
            Children.CollectionChanged += HandleChildrenOnCollectionChanged;
        }

        private void UnsubscribeFromEvents()
        {
            Children.CollectionChanged -= HandleChildrenOnCollectionChanged;
        }
    }
}
