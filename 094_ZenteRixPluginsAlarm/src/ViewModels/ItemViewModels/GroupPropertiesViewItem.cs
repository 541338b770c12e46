/*
 * Holds an editable copy of an alarm group's name and group sets for a properties view.
 * SyncFromDefinition clones the sets, ordered by SetNumber, so toggling Enabled here does not
 * touch the group until SyncToDefinition copies each Enabled flag back by SetNumber. Only the
 * group's Name change is mirrored live through the subscribed handler. Disposing detaches that
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels
{
    internal sealed class GroupPropertiesViewItem : ViewModelBase
    {
        public readonly AlarmGroup AlarmGroup;
        private string name;
        private IReadOnlyList<GroupSet> groupSets;

        public GroupPropertiesViewItem([NotNull] AlarmGroup group)
        {
            if (group == null)
                throw new ArgumentNullException(nameof(group));

            AlarmGroup = group;
            AlarmGroup.PropertyChanged += AlarmGroupOnPropertyChanged;

            SyncFromDefinition();
        }

        public void SyncFromDefinition()
        {
            Name = AlarmGroup.Name;

            // Assigns a new list on every sync, so GroupSets always raises PropertyChanged here,
            // even when the content is unchanged.
            GroupSets = AlarmGroup.GroupSets.Select(groupSet => groupSet.Clone()).OrderBy(x => x.SetNumber).ToList().AsReadOnly();
        }

        public void SyncToDefinition()
        {
            AlarmGroup.Name = Name;

            // Only Enabled is written back. A local set whose SetNumber is not in the group is
            // skipped.
            foreach (var groupSet in GroupSets)
            {
                // Find the target groupset.

                var groupSetInDefinition = AlarmGroup.GroupSets.FirstOrDefault(x => x.SetNumber == groupSet.SetNumber);
                if (groupSetInDefinition != null)
                    groupSetInDefinition.Enabled = groupSet.Enabled;
            }
        }

        /// <summary>
        /// Changes only the cloned sets, ordered by SetNumber. The group itself keeps its flags
        /// until SyncToDefinition runs.
        /// </summary>
        public void ToggleAllSets(bool isEnabled)
        {
            for (var i = 1; i <= AlarmGroup.GroupSets.Count; i++)
                GroupSets[i - 1].Enabled = isEnabled;
        }

        protected override void OnDisposeManagedResources()
        {
            if (AlarmGroup != null)
                AlarmGroup.PropertyChanged -= AlarmGroupOnPropertyChanged;

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Only Name follows the group live. Changes to its sets are picked up only by calling
        /// SyncFromDefinition again.
        /// </summary>
        private void AlarmGroupOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AlarmGroup.Name))
                Name = AlarmGroup.Name;
        }

        public string Name
        {
            set
            {
                if (name == value)
                    return;
                name = value;
                NotifyPropertyChanged(nameof(Name));
            }
            get { return name; }
        }

        public IReadOnlyList<GroupSet> GroupSets
        {
            set
            {
                if (groupSets == value)
                    return;
                groupSets = value;
                NotifyPropertyChanged(nameof(GroupSets));
            }
            get { return groupSets; }
        }
    }
}
