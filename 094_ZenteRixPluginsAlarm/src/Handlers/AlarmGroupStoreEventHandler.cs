/*
 * Saves alarm data after every change in the group store. It also extends group removal to the
 * alarm definitions that belong to the removed group. Added groups, group property edits and group
 * set property edits only trigger a save. Subscriptions are made in the constructor and removed in
 * Dispose.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Stores;
using System;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmGroupStoreEventHandler : IDisposable
    {
        private readonly IAlarmDefinitionStore alarmDefinitionStore;
        private readonly IAlarmPersistenceService alarmPersistenceService;
        private readonly IAlarmGroupStore groupStore;

        public AlarmGroupStoreEventHandler(IAlarmGroupStore groupStore, IAlarmPersistenceService alarmPersistenceService, IAlarmDefinitionStore alarmDefinitionStore)
        {
            this.groupStore = groupStore;
            this.alarmPersistenceService = alarmPersistenceService;
            this.alarmDefinitionStore = alarmDefinitionStore;
            this.groupStore.ElementAdded += OnElementAdded;
            this.groupStore.ElementRemoved += OnAlarmGroupRemoved;
            this.groupStore.PropertyChanged += OnPropertyChanged;
            this.groupStore.GroupSetPropertyChanged += OnGroupSetPropertyChanged;
        }

        public void Dispose()
        {
            groupStore.ElementAdded -= OnElementAdded;
            groupStore.ElementRemoved -= OnAlarmGroupRemoved;
            groupStore.PropertyChanged -= OnPropertyChanged;
            groupStore.GroupSetPropertyChanged -= OnGroupSetPropertyChanged;
        }

        private void OnAlarmGroupRemoved(object sender, AlarmGroup e)
        {
            // ToArray copies the matching definitions before any are removed, so the loop does not
            // enumerate the store's Elements while Remove changes them. Definitions are matched to
            // the removed group by GroupGuid.
            foreach (var alarmDefinition in alarmDefinitionStore.Elements.Where(x => x.GroupGuid == e.Guid).ToArray())
            {
                alarmDefinitionStore.Remove(alarmDefinition);
            }
            // This save runs after the loop, so the group removal is persisted even when the group
            // had no definitions.
            alarmPersistenceService.Save();
        }

        private void OnElementAdded(object sender, AlarmGroup alarmGroup)
        {
            alarmPersistenceService.Save();
        }

        private void OnGroupSetPropertyChanged(object sender, GroupSetPropertyChangedEventArgs e)
        {
            alarmPersistenceService.Save();
        }

        private void OnPropertyChanged(object sender, AlarmGroupPropertyChangedEventArgs e)
        {
            alarmPersistenceService.Save();
        }
    }
}
