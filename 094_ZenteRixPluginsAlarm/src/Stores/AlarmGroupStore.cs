/*
 * Keeps the list of alarm groups and forwards each stored group's property changes and group-set
 * changes as store events. Add and AddFromFile share one insert path and differ only in whether
 * ElementAdded or ElementLoaded is raised. Inserts, removals and snapshots of the list run under
 * one lock. Subscriptions and events run after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Stores
{
    internal sealed class AlarmGroupStore: IAlarmGroupStore
    {
        private readonly IList<AlarmGroup> alarmGroups;
        private readonly object alarmGroupsLock = new object();

        public AlarmGroupStore()
        {
            alarmGroups = new List<AlarmGroup>();
        }

        public event EventHandler<AlarmGroup> ElementAdded;

        public event EventHandler<AlarmGroup> ElementLoaded;

        public event EventHandler<AlarmGroup> ElementRemoved;

        public event EventHandler<GroupSetPropertyChangedEventArgs> GroupSetPropertyChanged;

        public event EventHandler<AlarmGroupPropertyChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Copies the list into a new array under the lock, so callers can enumerate it safely
        /// while the store changes.
        /// </summary>
        public IReadOnlyList<AlarmGroup> Elements
        {
            get
            {
                lock (alarmGroupsLock)
                {
                    var alarmGroupArray = new AlarmGroup[alarmGroups.Count];
                    alarmGroups.CopyTo(alarmGroupArray, 0);
                    return alarmGroupArray;
                }
            }
        }

        public bool Add(AlarmGroup group)
        {
            return OnAdd(group, ElementAdded);
        }

        public bool AddFromFile(AlarmGroup group)
        {
            return OnAdd(group, ElementLoaded);
        }

        public bool Remove(AlarmGroup group)
        {
            if (group == null)
                return false;

            lock (alarmGroupsLock)
            {
                if (!alarmGroups.Contains(group))
                    return false;

                alarmGroups.Remove(group);
            }

            group.PropertyChanged -= OnAlarmGroupPropertyChanged;
            group.GroupSetPropertyChanged -= OnGroupSetPropertyChanged;

            ElementRemoved?.Invoke(this, group);

            return true;
        }

        /// <summary>
        /// Null or an already contained group returns false with no event. A new group is appended,
        /// then both handlers are attached, then notifyAdd is raised, so its listeners already
        /// receive forwarded changes.
        /// </summary>
        private bool OnAdd(AlarmGroup group, EventHandler<AlarmGroup> notifyAdd)
        {
            if (group == null)
                return false;

            lock (alarmGroupsLock)
            {
                if (alarmGroups.Contains(group))
                    return false;

                alarmGroups.Add(group);
            }

            group.PropertyChanged += OnAlarmGroupPropertyChanged;
            group.GroupSetPropertyChanged += OnGroupSetPropertyChanged;

            notifyAdd?.Invoke(this, group);

            return true;
        }

        private void OnAlarmGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new AlarmGroupPropertyChangedEventArgs((AlarmGroup)sender, e.PropertyName));
        }

        /// <summary>
        /// Forwards the group's own event args instance unchanged, with the store as sender.
        /// </summary>
        private void OnGroupSetPropertyChanged(object sender, GroupSetPropertyChangedEventArgs groupSetPropertyChangedEventArgs)
        {
            GroupSetPropertyChanged?.Invoke(this, groupSetPropertyChangedEventArgs);
        }
    }

    /// <summary>
    /// Payload of PropertyChanged: the group that changed and the name of the changed property.
    /// </summary>
    internal sealed class AlarmGroupPropertyChangedEventArgs
    {
        public readonly AlarmGroup AlarmGroup;

        public readonly string PropertyName;

        public AlarmGroupPropertyChangedEventArgs(AlarmGroup alarmGroup, string propertyName)
        {
            AlarmGroup = alarmGroup;
            PropertyName = propertyName;
        }
    }
}
