/*
 * Presents one session summary from a data source as a tree node, showing its version, state and
 * pin flag, and loading child sessions only when they are needed. The constructor builds the
 * properties view model, applies the summary, and then subscribes to the summary's refresh event.
 * Expanding the node raises an "IsExpanded" notification, which runs
 * LoadChildrenIfNotAlreadyLoaded. That method calls the two factory delegates, which callers must
 * set first, and files the results into an associate group container and an alternate container
 * among Children. UpdateSessionSummary reconciles the associate list and clears the loaded flag so
 * that the next expansion reloads associates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.Extensions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Api.Signals;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Tracks associates in two places: the flat associates list, and the associate group container
    /// in Children, which holds the child view models.
    /// </summary>
    internal sealed class DataSourceSessionSummaryViewModel : SessionSummaryViewModelBase, IDataSourceSessionSummaryViewModel
    {
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        /// <summary>
        /// Associate details, one per SessionKey. The Associates property exposes this same list,
        /// so readers see later changes to it.
        /// </summary>
        private readonly List<IExtendedAssociateDetail> associates = new List<IExtendedAssociateDetail>();
        private readonly ILogger logger;
        /// <summary>
        /// Guards only the loadingChildren flag. The lock is never held across an await.
        /// </summary>
        private readonly object loadChildrenLock = new object();
        private bool loadingChildren;
        private readonly ISignalBus signalBus;
        private readonly IClipboardService clipboardService;
        private bool associateLoadingEnabled;
        private double exportProgress;
        /// <summary>
        /// Cached child flag that HasChildren reports. Assigning it raises no notification, so
        /// UpdateSessionSummary raises "HasChildren" itself.
        /// </summary>
        private bool hasChildren;
        private bool isChecked;
        private bool isEnabled;
        private bool isExpanded;
        private bool isExporting;
        private bool isPinned;

        /// <summary>
        /// Child kinds already requested. Each bit is set before its factory is awaited, and the
        /// Associate bit is cleared when the associate set changes.
        /// </summary>
        private ChildSessionType loadedChildTypes;
        private string name;
        /// <summary>
        /// Placeholder version text. HasVersion compares against it ignoring case.
        /// </summary>
        internal const string NoVersionString = "N/A";

        /// <summary>
        /// SessionSummary must be assigned before GeneratePropertiesList, because that method
        /// passes it to the properties view model. The properties view model must exist before
        /// UpdateModelWithSessionSummary, which updates it.
        /// </summary>
        public DataSourceSessionSummaryViewModel(ISessionSummary sessionSummary, IDataSource dataSource, ILogger logger, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IClipboardService clipboardService) : base(signalBus, sessionSummary, dispatcherSchedulerProvider)
        {
            DataSource = dataSource;
            this.logger = logger;
            this.signalBus = signalBus;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.clipboardService = clipboardService;
            IsPinned = false;
            SessionSummary = sessionSummary;
            GeneratePropertiesList();
            Identifier = sessionSummary.Identifier;
            Name = sessionSummary.Identifier;

            // With an empty key, VersionString, GroupName and the associate list stay unset and
            // hasChildren stays false.
            if (sessionSummary.Key != SessionKey.Empty)
            {
                UpdateModelWithSessionSummary(sessionSummary);
            }

            // UpdateModelWithSessionSummary only swaps the handler when the summary reference
            // changes, and here it is the same object, so this subscription is what attaches the
            // refresh handler.
            SubscribeToEvents();
        }

        public Type[] DataTypes { get; } = new Type[] { typeof(IDataSourceSessionSummaryViewModel) };

        /// <summary>
        /// Resolves three property names locally and hands every other name to the base indexer.
        /// </summary>
        public override object this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "VersionString":
                        return VersionString;
                    case "State":
                        return State;
                    case "IsPinned":
                        return IsPinned;
                    default:
                        return base[propertyName];
                }
            }
        }

        public IEnumerable<IDataSourceSessionSummaryViewModel> AlternateSessionSummaries
        {
            get
            {
                // Before any alternate is added there is no container, so this yields an empty
                // sequence rather than null.
                return FindAlternateGroupContainer()?.TypedChildren ?? Enumerable.Empty<IDataSourceSessionSummaryViewModel>();
            }
        }

        public bool AssociateLoadingEnabled
        {
            get
            {
                return associateLoadingEnabled;
            }
            set
            {
                SetProperty(ref associateLoadingEnabled, value);
            }
        }

        public IReadOnlyList<IExtendedAssociateDetail> Associates
        {
            get
            {
                return associates;
            }
        }

        public IEnumerable<IDataSourceSessionSummaryViewModel> AssociateSessionSummaries
        {
            get
            {
                // The associate container holds one child per group, and each group holds
                // sessions. This flattens the sessions across all groups.
                return FindAssociateGroupContainer()?.TypedChildren.SelectMany(s => s.TypedChildren) ?? Enumerable.Empty<IDataSourceSessionSummaryViewModel>();
            }
        }

        public string AutomationId
        {
            get
            {
                // For example, FriendlyName "Local" and Identifier "Run1" give "Local_Run1".
                return DataSource.FriendlyName + "_" + Identifier;
            }
        }

        public IDataSource DataSource { get; }

        public double ExportProgress
        {
            get
            {
                return exportProgress;
            }
            set
            {
                SetProperty(ref exportProgress, value);
            }
        }

        public Func<Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>>> GetAlternateSessionSummaryViewModels
        {
            get; set;
        }

        public Func<Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>>> GetAssociateSessionSummaryViewModels
        {
            get; set;
        }

        public string GroupName { get; set; }

        /// <summary>
        /// Reports the cached flag rather than the Children count, so an expander can show before
        /// any child is loaded.
        /// </summary>
        public override bool HasChildren
        {
            get
            {
                return hasChildren;
            }
        }

        public bool HasVersion
        {
            // False for "N/A" written in any case, such as "n/a". True for every other value,
            // including an empty string.
            get { return !String.Equals(VersionString, NoVersionString, StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                SetProperty(ref isChecked, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetProperty(ref isEnabled, value);
            }
        }

        /// <summary>
        /// Notifies only on a real change. The caller name "IsExpanded" is what makes the
        /// OnPropertyChanged override start loading children.
        /// </summary>
        public override bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                if (value == isExpanded)
                {
                    return;
                }
                isExpanded = value;
                OnPropertyChanged();
            }
        }

        public bool IsExporting
        {
            get
            {
                return isExporting;
            }
            set
            {
                SetProperty(ref isExporting, value);
            }
        }

        public bool IsPinned
        {
            get
            {
                return isPinned;
            }
            set
            {
                SetProperty(ref isPinned, value);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value);
            }
        }

        public ISessionSummaryPropertiesViewModel SessionSummaryProperties { get; private set; }

        /// <summary>
        /// A Deleted summary is shown as Invalid. The setter rejects null with ArgumentException
        /// and writes the new state straight into the shared summary object.
        /// </summary>
        public SessionState? State
        {
            get
            {
                if (SessionSummary.State == SessionState.Deleted)
                {
                    return SessionState.Invalid;
                }

                return SessionSummary.State;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException();
                }

                if (SessionSummary.State == value)
                {
                    return;
                }

                SessionSummary.State = value.Value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<SessionGroupContainerViewModel> TypedChildren
        {
            get
            {
                // Assumes every child is a SessionGroupContainerViewModel; Cast throws
                // InvalidCastException at enumeration if one is not.
                return Children.Cast<SessionGroupContainerViewModel>();
            }
        }

        public override string VersionString
        {
            get
            {
                // An associate session shows its own version: the base value first, then the
                // summary's version, then the placeholder.
                if (IsAssociate)
                {
                    return base.VersionString ?? SessionSummary.Version ?? NoVersionString;
                }

                // While the associate children are not loaded yet, the version is built from the
                // summary's associate details. For example, group A with versions 3 and 7 and
                // group B with version 12 gives "A:007 B:012". Once associates are loaded, the
                // associate container's VersionString is used instead, falling back to the
                // session's own version.
                if (HasChildren && !loadedChildTypes.HasFlag(ChildSessionType.Associate))
                {
                    // Aggregate without a seed throws on an empty sequence, so this Any check must
                    // come before it.
                    if (SessionSummary.ExtendedAssociates.Any())
                    {
                        return SessionSummary.ExtendedAssociates.GroupBy(s => s.AssociatedGroup).Select(s => $"{s.Key}:{s.Max(t => t.Version).ToString("000")}").Aggregate((a, b) => $"{a} {b}");
                    }
                    // With no associate details, the group name and the session's own version are
                    // shown. For example, a null group and version "1.2" give "(Ungrouped):1.2".
                    return $"{GroupName ?? "(Ungrouped)"}:{SessionSummary.Version ?? NoVersionString}";
                }

                return FindAssociateGroupContainer()?.VersionString ?? base.VersionString ?? NoVersionString;
            }
            set
            {
                // Stores the value in the base. For a non-associate, the getter may still show the
                // associate container's value instead.
                base.VersionString = value;
            }
        }

        /// <summary>
        /// Name and Identifier both take the new identifier, as the SessionIdentifierChanged member
        /// spells it.
        /// </summary>
        public void IdentifierChanged(SessionIdentifierChanged sessionIdentifier)
        {
            Name = sessionIdentifier.Identifer;
            Identifier = sessionIdentifier.Identifer;
        }

        public async Task LoadChildrenIfNotAlreadyLoaded(ChildSessionType childSessionTypesToLoad = ChildSessionType.All)
        {
            // Non-blocking guard: if a load is already running, this call returns straight away
            // instead of waiting, so only one load at a time fills the child groups. The loading
            // flag is held across the awaits and cleared in finally.
            lock (loadChildrenLock)
            {
                if (loadingChildren)
                {
                    return;
                }
                loadingChildren = true;
            }

            try
            {
                // This exception leaves through finally, so loadingChildren is cleared and a later
                // call can try again.
                if (GetAssociateSessionSummaryViewModels == null)
                {
                    throw new InvalidOperationException("Cannot load child sessions as GetAssociateSessionSummaryViewModels is undefined");
                }

                IsLoading = true;

                // Associates load only when they are requested, the summary reports associates,
                // and they are not loaded already. With the default All both kinds load; passing
                // only Alternate skips this block.
                if (childSessionTypesToLoad.HasFlag(ChildSessionType.Associate) && SessionSummary.HasAssociates && !loadedChildTypes.HasFlag(ChildSessionType.Associate))
                {
                    loadedChildTypes |= ChildSessionType.Associate;
                    var associates = await GetAssociateSessionSummaryViewModels();
                    foreach (var associate in associates)
                    {
                        // Passes the current AssociateLoadingEnabled, so newly added associates
                        // follow the selection setting already in force.
                        AddAssociateViewModel(associate, AssociateLoadingEnabled);
                    }
                }

                if (childSessionTypesToLoad.HasFlag(ChildSessionType.Alternate) && SessionSummary.HasAlternates && !loadedChildTypes.HasFlag(ChildSessionType.Alternate))
                {
                    loadedChildTypes |= ChildSessionType.Alternate;
                    var alternateSessionSummaries = await GetAlternateSessionSummaryViewModels();
                    foreach (var alternate in alternateSessionSummaries)
                    {
                        AddAlternateViewModel(alternate);
                    }
                }

                IsLoading = false;
            }
            finally
            {
                lock (loadChildrenLock)
                {
                    loadingChildren = false;
                }
            }
        }

        /// <summary>
        /// The setting is stored even when no associate container exists yet, so associates added
        /// later still receive it.
        /// </summary>
        public void RefreshAssociateSelection(bool loadAssociates)
        {
            AssociateLoadingEnabled = loadAssociates;
            var children = FindAssociateGroupContainer()?.TypedChildren;
            if (children == null)
            {
                return;
            }
            foreach (var child in children)
            {
                // Pushes the setting down to each existing associate group.
                child.SelectDefaultChildren(loadAssociates);
            }
        }

        /// <summary>
        /// Raises "HasChildren" before any loading so that the expander state is current. If the
        /// node is already expanded, children load at once, because the update may have cleared the
        /// Associate loaded bit.
        /// </summary>
        public async Task UpdateSessionSummary(ISessionSummary sessionSummary)
        {
            UpdateModelWithSessionSummary(sessionSummary);
            OnPropertyChanged("HasChildren");
            if (IsExpanded)
            {
                await LoadChildrenIfNotAlreadyLoaded();
            }

            // An empty property name tells INotifyPropertyChanged listeners that every property
            // may have changed.
            OnPropertyChanged(string.Empty);
        }

        public void Remove(object item)
        {
            //Does nothing.
        }

        /// <summary>
        /// Detaches this object's handlers before the base releases its own resources.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Passes every notification to the base. "IsExpanded" also starts a load, without waiting,
        /// on both expand and collapse. On collapse the loaded-kind flags make the call add nothing
        /// unless they were cleared.
        /// </summary>
        protected override async void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsExpanded")
            {
                await LoadChildrenIfNotAlreadyLoaded();
            }
        }

        /// <summary>
        /// The alternate container is created on first use.
        /// </summary>
        internal void AddAlternateViewModel(IDataSourceSessionSummaryViewModel dataSourceSessionSummaryViewModel)
        {
            GetOrCreateAlternateSessionContainerViewModel().AddAlternate(dataSourceSessionSummaryViewModel);
        }

        /// <summary>
        /// Records only the group and key in the detail list, skipping a key that is already
        /// listed. The view model is handed to the group container in either case, and the
        /// "Associates" notification follows.
        /// </summary>
        internal void AddAssociateViewModel(IDataSourceSessionSummaryViewModel dataSourceSessionSummaryViewModel, bool loadAssociates)
        {
            var extendedAssociate = new ExtendedAssociateDetail
            {
                AssociatedGroup = dataSourceSessionSummaryViewModel.GroupName,
                SessionKey = dataSourceSessionSummaryViewModel.SessionKey
            };

            if (associates.All(s => s.SessionKey != extendedAssociate.SessionKey))
            {
                associates.Add(extendedAssociate);
            }

            GetOrCreateAssociateSessionGroupContainerViewModel().AddAssociate(dataSourceSessionSummaryViewModel, loadAssociates);
            OnPropertyChanged("Associates");
        }

        /// <summary>
        /// At most one container of this type is created, by
        /// GetOrCreateAlternateSessionContainerViewModel.
        /// </summary>
        internal AlternateSessionContainerViewModel FindAlternateGroupContainer()
        {
            return Children.OfType<AlternateSessionContainerViewModel>().FirstOrDefault();
        }

        /// <summary>
        /// At most one container of this type is created, by
        /// GetOrCreateAssociateSessionGroupContainerViewModel.
        /// </summary>
        internal AssociateSessionGroupContainerViewModel FindAssociateGroupContainer()
        {
            return Children.OfType<AssociateSessionGroupContainerViewModel>().FirstOrDefault();
        }

        /// <summary>
        /// Will remove the instance of an associate from the Associates collection.
        ///
        /// Will remove the group container if there are no associates left.
        /// </summary>
        /// <param name="loadAssociates">
        /// True if the associates should be loaded
        /// </param>
        internal void RemoveAssociate(SessionKey sessionKey, bool loadAssociates)
        {
            // The detail is dropped from the list even when no matching child view model is
            // loaded, for example before the node is ever expanded.
            associates.RemoveAll(s => s.SessionKey == sessionKey);

            var associateSessionSummary = AssociateSessionSummaries.FirstOrDefault(s => s.SessionKey == sessionKey);
            if (associateSessionSummary == null)
            {
                return;
            }

            var parentContainer = FindAssociateGroupContainer();
            if (parentContainer == null)
            {
                return;
            }
            parentContainer.RemoveAssociate(associateSessionSummary, loadAssociates);

            // The container stays while any of its groups still has sessions.
            if (parentContainer.Children.Any(s => s.HasChildren))
            {
                return;
            }

            // The handler is detached first, so the removed container can no longer raise
            // VersionString notifications on this view model.
            parentContainer.PropertyChanged -= HandleAssociateSessionGroupContainerPropertyChanged;
            Children.Remove(parentContainer);
        }

        /// <summary>
        /// Folder sources take the friendly name and root from the session's file path. Other
        /// sources take both from the data source itself.
        /// </summary>
        private void AddCalculatedSessionProperties(ISessionSummary sessionSummary)
        {
            if (DataSource is IFolderDataSource)
            {
                string directory;
                string filename;
                sessionSummary.FileSessionPath.GetDirectoryAndFileName(out directory, out filename);
                SessionSummaryProperties.AddOrUpdateTransientProperty("FriendlyName", filename);
                SessionSummaryProperties.AddOrUpdateTransientProperty("DataSourceRoot", directory);
            }
            else
            {
                SessionSummaryProperties.AddOrUpdateTransientProperty("FriendlyName", DataSource.FriendlyName);
                SessionSummaryProperties.AddOrUpdateTransientProperty("DataSourceRoot", DataSource.GetDataSourceName());
            }
        }

        /// <summary>
        /// Adds details for keys the summary lists but this view model lacks, and returns true if
        /// at least one was added. The key set is taken once, before the loop.
        /// </summary>
        private bool AddNewAssociatesIn(ISessionSummary sessionSummary)
        {
            var existingKeys = Associates.Select(s => s.SessionKey).ToImmutableHashSet();
            var newAssociates = false;

            foreach (var associate in sessionSummary.ExtendedAssociates)
            {
                //Adds associates that the session summary has but are not currently
                //associated with this seesion.
                if (!existingKeys.Contains(associate.SessionKey))
                {
                    associates.Add(new ExtendedAssociateDetail
                    {
                        SessionKey = associate.SessionKey,
                        AssociatedGroup = associate.AssociatedGroup,
                        AssociatedName = associate.AssociatedName,
                        Version = associate.Version
                    });

                    //Note that there is an associate to load, but do not load it until
                    //the IsExpanded flag is set.
                    newAssociates = true;
                }

                // Runs once per iteration, so an empty ExtendedAssociates leaves hasChildren
                // untouched here. UpdateModelWithSessionSummary overwrites it afterwards in any
                // case.
                hasChildren = Associates.Any();
            }

            return newAssociates;
        }

        /// <summary>
        /// Called once, from the constructor. Its handler forwards each property name the
        /// properties view model raises.
        /// </summary>
        private void GeneratePropertiesList()
        {
            SessionSummaryProperties = new SessionSummaryPropertiesViewModel(SessionSummary, logger, signalBus, dispatcherSchedulerProvider, clipboardService);
            SessionSummaryProperties.PropertyChanged += HandleSessionSummaryPropertiesViewModelPropertyChanged;
        }

        private AlternateSessionContainerViewModel GetOrCreateAlternateSessionContainerViewModel()
        {
            var container = FindAlternateGroupContainer();
            if (container != null)
            {
                return container;
            }

            // The new container sits one level below this node.
            container = new AlternateSessionContainerViewModel(Level + 1);

            var alternateList = TypedChildren.ToList();
            alternateList.Add(container);

            // Children are rebuilt sorted by Identifier, so the containers keep a stable order
            // whichever is created first.
            Children.ClearAndAddRange(alternateList.OrderBy(s => s.Identifier));

            return container;
        }

        private AssociateSessionGroupContainerViewModel GetOrCreateAssociateSessionGroupContainerViewModel()
        {
            var container = FindAssociateGroupContainer();
            if (container != null)
            {
                return container;
            }

            container = new AssociateSessionGroupContainerViewModel(Level + 1);

            var associateList = TypedChildren.ToList();
            associateList.Add(container);

            // Children are rebuilt sorted by Identifier, so the containers keep a stable order
            // whichever is created first.
            Children.ClearAndAddRange(associateList.OrderBy(s => s.Identifier));

            // Subscribing lets container version changes update this node's VersionString.
            container.PropertyChanged += HandleAssociateSessionGroupContainerPropertyChanged;

            return container;
        }

        private void HandleAssociateSessionGroupContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the container's VersionString changes, because the getter reads that
            // container once associates are loaded.
            if (e.PropertyName == "VersionString")
            {
                OnPropertyChanged("VersionString");
            }
        }

        private void HandleSessionSummaryPropertiesViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards every name unchanged, so bindings on this view model see changes in summary
            // properties.
            OnPropertyChanged(e.PropertyName);
        }

        private void HandleSessionSummaryRefreshed(object sender, EventArgs args)
        {
            // Re-reads the identifier from the refreshed summary and then notifies the listed
            // display properties.
            Name = SessionSummary.Identifier;
            Identifier = SessionSummary.Identifier;
            OnPropertiesChanged(new[] { "Identifier", "StartTime", "EndTime", "SessionType", "LapCount", "State", "FriendlyName", "DataSourceRoot" });
        }

        /// <summary>
        /// Will remove associates that are no longer in the sessionSummaryy.
        /// Returns true if any associates are removed.
        /// </summary>
        private bool RemoveAssociatesNoLongerIn(ISessionSummary sessionSummary)
        {
            // Matches are gathered first, because RemoveAssociate changes the associates list, and
            // changing a List during foreach throws InvalidOperationException.
            var toRemove = new List<IExtendedAssociateDetail>();
            foreach (var existingAssociate in associates)
            {
                if (sessionSummary.ExtendedAssociates.All(s => s.SessionKey != existingAssociate.SessionKey))
                {
                    toRemove.Add(existingAssociate);
                }
            }

            foreach (var associate in toRemove)
            {
                // Each removal uses the current loading setting.
                RemoveAssociate(associate.SessionKey, associateLoadingEnabled);
            }

            return toRemove.Any();
        }

        private void SubscribeToEvents()
        {
            SessionSummary.SessionSummaryRefreshed += HandleSessionSummaryRefreshed;
        }

        private void UnsubscribeFromEvents()
        {
            // Checked because SessionSummaryProperties may not be assigned when this runs.
            if (SessionSummaryProperties != null)
            {
                SessionSummaryProperties.PropertyChanged -= HandleSessionSummaryPropertiesViewModelPropertyChanged;
            }


            SessionSummary.SessionSummaryRefreshed -= HandleSessionSummaryRefreshed;

            var associateGroup = FindAssociateGroupContainer();
            if (associateGroup == null)
            {
                return;
            }

            associateGroup.PropertyChanged -= HandleAssociateSessionGroupContainerPropertyChanged;
        }

        private void UpdateModelWithSessionSummary(ISessionSummary sessionSummary)
        {
            // When a new summary object arrives, the refresh subscription moves to it, so only the
            // current summary's events reach this view model.
            if (!ReferenceEquals(SessionSummary, sessionSummary))
            {
                SessionSummary.SessionSummaryRefreshed -= HandleSessionSummaryRefreshed;
                sessionSummary.SessionSummaryRefreshed += HandleSessionSummaryRefreshed;
            }
            SessionSummary = sessionSummary;
            // Calculated properties are added only when the session has a non-empty key.
            if (SessionKey != SessionKey.Empty)
            {
                AddCalculatedSessionProperties(sessionSummary);
            }
            // A missing version becomes the placeholder, which makes HasVersion false.
            VersionString = sessionSummary.Version ?? NoVersionString;
            GroupName = sessionSummary.Group;

            // The single | evaluates both sides, so additions and removals both happen. With ||,
            // removals would be skipped whenever something was added.
            if (AddNewAssociatesIn(sessionSummary) | RemoveAssociatesNoLongerIn(sessionSummary))
            {
                //Force reload the children on next expansion
                loadedChildTypes = loadedChildTypes &= ~ChildSessionType.Associate;
            }

            // The properties view model is updated after the associate list has been reconciled.
            SessionSummaryProperties.UpdateSessionSummary(sessionSummary);

            // Non-folder sources always process associates. A folder source decides through
            // ProcessAssociates.
            var processAssociates = true;
            var folderDataSource = DataSource as IFolderDataSource;
            if (folderDataSource != null)
            {
                processAssociates = folderDataSource.ProcessAssociates;
            }
            // Overwrites whatever AddNewAssociatesIn set. For example, a folder source with
            // ProcessAssociates false gives false even when the summary has associates.
            hasChildren = processAssociates && (sessionSummary.HasAssociates || sessionSummary.HasAlternates);
        }
    }
}
