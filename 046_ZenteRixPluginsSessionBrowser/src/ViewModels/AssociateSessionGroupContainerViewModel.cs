/*
 * Groups associated sessions under one container node, with one child group per group name, and
 * keeps a combined version string for display. Adding goes through
 * GetOrCreateAssociateSessionGroupViewModel, which finds or creates the named group, subscribes to
 * its GroupChanged event and keeps groups sorted by name; the associate is then passed to that
 * group. Removing delegates to the matching group and drops the group, unsubscribed, once it has
 * no children. Each add, removal or group change rebuilds the version string and raises a property
 * change for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal class AssociateSessionGroupContainerViewModel : SessionGroupContainerViewModel
    {
        public const string AssociateSessionGroupName = "Associated Sessions";
        private string versionString;

        public AssociateSessionGroupContainerViewModel(int level) : base(level)
        {
        }

        /// <summary>
        /// Name-based lookup answers "VersionString" here so it can be read by name; any other name
        /// falls back to the base indexer.
        /// </summary>
        public override string this[string name]
        {
            get
            {
                if (name == "VersionString")
                {
                    return VersionString;
                }

                return base[name];
            }
        }

        public override string Identifier => AssociateSessionGroupName;

        public IEnumerable<AssociateSessionGroupViewModel> TypedChildren => Children.Cast<AssociateSessionGroupViewModel>();

        /// <summary>
        /// Built lazily on the first read if nothing has set it yet; after that it changes only
        /// through UpdateVersionString.
        /// </summary>
        public string VersionString
        {
            get
            {
                if (versionString == null)
                {
                    UpdateVersionString();
                }

                return versionString;
            }
        }

        public AssociateSessionGroupViewModel GetOrCreateAssociateSessionGroupViewModel(string groupName)
        {
            // An existing group is returned as is, without subscribing again, so GroupChanged is
            // hooked once per created group.
            AssociateSessionGroupViewModel group = TypedChildren.FirstOrDefault(s => s.IsContainerFor(groupName));
            if (group != null)
            {
                return group;
            }

            AssociateSessionGroupViewModel associateSessionGroupViewModel = new AssociateSessionGroupViewModel(Level + 1, groupName);
            List<AssociateSessionGroupViewModel> typedChildren = TypedChildren.ToList();
            typedChildren.Add(associateSessionGroupViewModel);
            Children.ClearAndAddRange(typedChildren.OrderBy(s => s.GroupName));

            associateSessionGroupViewModel.GroupChanged += HandleGroupChanged;

            return associateSessionGroupViewModel;
        }

        private void HandleGroupChanged(object sender, EventArgs e)
        {
            UpdateVersionString();
        }

        public void RemoveAssociate(IDataSourceSessionSummaryViewModel associateViewModel, bool loadAssociates)
        {
            AssociateSessionGroupViewModel group = TypedChildren.FirstOrDefault(s => s.IsContainerFor(associateViewModel.GroupName));
            if (group == null)
            {
                return;
            }

            group.RemoveAssociate(associateViewModel, loadAssociates);

            // Refreshed before the empty check because the group's own version text changed even
            // when the group stays.
            UpdateVersionString();

            if (group.Children.Any())
            {
                // so entry stays if sibilings left
                return;
            }

            // Unsubscribing before removal stops a discarded group from still triggering version
            // updates on this container.
            group.GroupChanged -= HandleGroupChanged;
            Children.Remove(group);
            UpdateVersionString();
        }

        internal void AddAssociate(IDataSourceSessionSummaryViewModel dataSourceSessionSummaryViewModel, bool loadAssociates)
        {
            AssociateSessionGroupViewModel group = GetOrCreateAssociateSessionGroupViewModel(dataSourceSessionSummaryViewModel.GroupName);

            // A session key already in its group is ignored, so repeated adds neither duplicate
            // entries nor rebuild the version string.
            if (group.TypedChildren.Any(a => a.SessionKey.Equals(dataSourceSessionSummaryViewModel.SessionKey)))
            {
                return;
            }

            group.AddAssociate(dataSourceSessionSummaryViewModel, loadAssociates);

            UpdateVersionString();
        }

        /// <summary>
        /// Joins each group as Identifier:VersionString, separated by spaces, in child order; e.g.
        /// groups X with 1.2 and Y with 3 give "X:1.2 Y:3", and no groups give an empty string.
        /// </summary>
        private void UpdateVersionString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (AssociateSessionGroupViewModel associateSessionGroupViewModel in TypedChildren)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }

                sb.Append(associateSessionGroupViewModel.Identifier);
                sb.Append(":");
                sb.Append(associateSessionGroupViewModel.VersionString);
            }

            versionString = sb.ToString();
            OnPropertyChanged(nameof(VersionString));
        }
    }
}
