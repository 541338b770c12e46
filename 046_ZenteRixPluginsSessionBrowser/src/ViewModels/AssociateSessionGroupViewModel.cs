using System;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Groups session associates.
    /// </summary>
    internal class AssociateSessionGroupViewModel : ChildContainingViewModelBase
    {
        /// <summary>
        /// Blank or whitespace group names from sessions are mapped to this name, so all ungrouped
        /// sessions share one group.
        /// </summary>
        public const string UnGroupedGroupName = "(Ungrouped)";
        public const string VersionFormatString = "000";

        /// <summary>
        /// Intentionally internal to preserve JSON serialization compatibility.
        /// </summary>
        internal const string NoVersionString = "N/A";

        /// <summary>
        /// Set while the other children are being unchecked, so the IsChecked notifications those
        /// writes raise are ignored instead of re-entering the handler.
        /// </summary>
        private bool processingCheckedStateChange;
        private string versionString;

        #region Constructors

        public AssociateSessionGroupViewModel(int level, string groupName) : base(level)
        {
            GroupName = String.IsNullOrWhiteSpace(groupName) ? UnGroupedGroupName : groupName;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles checked state changes for children. Because multiple children can be checked, unchecks previously checked children to enforce a single checked state.
        /// </summary>
        private void HandleChildPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any IsChecked change reaches this point, including an uncheck; the children that
            // differ from the sender are still unchecked, leaving at most the sender checked.
            if (processingCheckedStateChange || e.PropertyName != "IsChecked")
                return;

            IDataSourceSessionSummaryViewModel changedDataSourceSessionSummaryViewModel = sender as IDataSourceSessionSummaryViewModel;
            if (changedDataSourceSessionSummaryViewModel == null)
                return;

            processingCheckedStateChange = true;

            // Uncheck the others.
            foreach (IDataSourceSessionSummaryViewModel otherVM in TypedChildren.Where(s => s.SessionKey != changedDataSourceSessionSummaryViewModel.SessionKey && s.HasVersion))
                otherVM.IsChecked = false;

            // Cleared before the version text is recomputed so that the later notifications are
            // handled normally again.
            processingCheckedStateChange = false;
            UpdateVersionString();
            GroupChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Provides nonstrict indexed property access.
        /// </summary>
        public override string this[string name]
        {
            get
            {
                // Only VersionString is resolved here; every other name falls through to the base
                // indexer, which returns null.
                if (name == "VersionString")
                    return VersionString;
                return base[name];
            }
        }

        /// <summary>
        /// The name of the group corresponding to a version pattern of version.#.
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// Indicates a change in group or group version state.
        /// </summary>
        public event EventHandler GroupChanged;

        /// <summary>
        /// Unique within an SDKSessionBrowserViewModel.
        /// </summary>
        public override string Identifier
        {
            // Because the identifier is the group name, two groups whose names differ only by case
            // would be treated as the same by IsContainerFor but not by this identifier.
            get { return GroupName; }
        }

        /// <summary>
        /// A cast accessor for Children.
        /// </summary>
        public IEnumerable<IDataSourceSessionSummaryViewModel> TypedChildren
        {
            get { return Children.Cast<IDataSourceSessionSummaryViewModel>(); }
        }

        /// <summary>
        /// "Version.value of currently selected if only one in use; otherwise N/A.
        /// </summary>
        public string VersionString
        {
            get
            {
                // Computed lazily on first read; after that it is refreshed only by
                // UpdateVersionString.
                if (versionString == null)
                    UpdateVersionString();
                return versionString;
            }
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Adds a child (usually while loading add SessionLab).
        /// </summary>
        public void AddAssociate(IDataSourceSessionSummaryViewModel dataSourceSessionSummaryViewModel, bool loadAssociates)
        {
            // Throws rather than silently adding a session whose group name does not match,
            // compared case-insensitively with blank names treated as ungrouped.
            if (!IsContainerFor(dataSourceSessionSummaryViewModel.GroupName))
                throw new InvalidOperationException($"Session with group name '{dataSourceSessionSummaryViewModel.GroupName}' doesn't belong in group '{GroupName}'");

            dataSourceSessionSummaryViewModel.Level = this.Level + 1;
            dataSourceSessionSummaryViewModel.IsAssociate = true;
            dataSourceSessionSummaryViewModel.PropertyChanged += HandleChildPropertyChanged;
            // The children are rebuilt as a single sorted range, ordered by version text, instead
            // of inserting in place.
            var newList = TypedChildren.ToList();
            newList.Add(dataSourceSessionSummaryViewModel);
            // Sorting is by string, so versions only order numerically when they share the
            // zero-padded VersionFormatString width, as in "009" before "010".
            Children.ClearAndAddRange(newList.OrderBy(a => a.VersionString));
            // Adding a child resets every child's checked state to the defaults, discarding any
            // earlier user choice in the group.
            SelectDefaultChildren(loadAssociates);
            GroupChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Indicates whether the specified group name matches this group.
        /// </summary>
        public bool IsContainerFor(string groupName)
        {
            groupName = String.IsNullOrWhiteSpace(groupName) ? UnGroupedGroupName : groupName;
            return String.Equals(groupName, GroupName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes a child (usually while saving SessionLab).
        /// </summary>
        public void RemoveAssociate(IDataSourceSessionSummaryViewModel dataSourceSessionSummaryViewModel, bool loadAssociates)
        {
            // A child that is not in this group is ignored, and no GroupChanged event is raised.
            if (!Children.Contains(dataSourceSessionSummaryViewModel))
                return;

            Children.Remove(dataSourceSessionSummaryViewModel);
            // Detached so that a removed child no longer drives the single-checked rule of this
            // group.
            dataSourceSessionSummaryViewModel.PropertyChanged -= HandleChildPropertyChanged;
            SelectDefaultChildren(loadAssociates);
            GroupChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the children to either their most recent versions or to unchecked per loadAssociates.
        /// </summary>
        public void SelectDefaultChildren(bool loadAssociates)
        {
            foreach (IDataSourceSessionSummaryViewModel childVM in TypedChildren)
            {
                // Unversioned children default to checked and versioned ones to unchecked; the
                // highest versioned child is then set from loadAssociates.
                childVM.IsChecked = !childVM.HasVersion;
                childVM.AssociateLoadingEnabled = loadAssociates;
            }
            IDataSourceSessionSummaryViewModel firstVM = FindChildWithHighestVersion();
            // When no child has a version, nothing further is checked and the version text becomes
            // N/A.
            if (firstVM != null)
                firstVM.IsChecked = loadAssociates;
            UpdateVersionString();
        }

        private IDataSourceSessionSummaryViewModel FindChildWithHighestVersion()
        {
            // The highest version is the last one in string order, for example "010" after "009".
            return TypedChildren.Where(s => s.HasVersion).OrderBy(s => s.VersionString).LastOrDefault();
        }

        /// <summary>
        /// Sets versionString to the version or N/A if no checked children with versions.  Raises change notification.
        /// </summary>
        private void UpdateVersionString()
        {
            // If several children are checked, the one with the highest version text wins, and an
            // unversioned checked child gives N/A.
            IDataSourceSessionSummaryViewModel singleCheckedChild = TypedChildren.OrderBy(s => s.VersionString).LastOrDefault(s => s.IsChecked);
            versionString = singleCheckedChild?.VersionString ?? NoVersionString;
            OnPropertyChanged("VersionString");
        }

        #endregion
    }
}
