/*
 * Keeps the group store, the alarm info store, the build queue and the saved file in step with the
 * alarm definition store. Added and loaded definitions are attached to their group if it exists,
 * wrapped in a new AlarmInfo and queued for a build. Of these two paths, only the add path saves.
 * Removal reverses these steps and deletes the build. Condition and property edits queue a rebuild
 * only for properties named below, but always save. All five subscriptions are made in the
 * constructor and removed in Dispose.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Stores;
using System;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmDefinitionStoreEventHandler : IDisposable
    {
        private readonly IAlarmDefinitionStore alarmDefinitionStore;
        private readonly IAlarmInfoStore alarmInfoStore;
        private readonly IAlarmPersistenceService alarmPersistenceService;
        private readonly IAlarmBuildService buildService;
        private readonly IAlarmGroupStore groupStore;

        public AlarmDefinitionStoreEventHandler(IAlarmDefinitionStore alarmDefinitionStore, IAlarmPersistenceService alarmPersistenceService, IAlarmBuildService buildService, IAlarmInfoStore alarmInfoStore, IAlarmGroupStore groupStore)
        {
            this.alarmDefinitionStore = alarmDefinitionStore;
            this.alarmPersistenceService = alarmPersistenceService;
            this.buildService = buildService;
            this.alarmInfoStore = alarmInfoStore;
            this.groupStore = groupStore;
            this.alarmDefinitionStore.ElementAdded += OnAlarmDefinitionAdded;
            this.alarmDefinitionStore.ElementRemoved += OnAlarmDefinitionRemoved;
            this.alarmDefinitionStore.ConditionChanged += OnConditionChanged;
            this.alarmDefinitionStore.PropertyChanged += OnPropertyChanged;
            this.alarmDefinitionStore.ElementLoaded += OnAlarmDefinitionLoaded;
        }

        public void Dispose()
        {
            alarmDefinitionStore.ElementAdded -= OnAlarmDefinitionAdded;
            alarmDefinitionStore.ElementRemoved -= OnAlarmDefinitionRemoved;
            alarmDefinitionStore.ConditionChanged -= OnConditionChanged;
            alarmDefinitionStore.PropertyChanged -= OnPropertyChanged;
            alarmDefinitionStore.ElementLoaded -= OnAlarmDefinitionLoaded;
        }

        private void OnAlarmDefinitionAdded(object sender, AlarmDefinition alarmDefinition)
        {
            // Guid.Empty means the definition has no group. A GroupGuid with no matching group in
            // the store is passed over by the null-conditional call.
            if (alarmDefinition.GroupGuid != Guid.Empty)
            {
                var group = groupStore.Elements.FirstOrDefault(x => x.Guid == alarmDefinition.GroupGuid);
                group?.AddAlarmDefinition(alarmDefinition);
            }
            alarmPersistenceService.Save();
            alarmInfoStore.Add(new AlarmInfo(alarmDefinition));
            buildService.EnqueueBuild(alarmDefinition);
        }

        /// <summary>
        /// Same steps as the add path, except that no save is made.
        /// </summary>
        private void OnAlarmDefinitionLoaded(object sender, AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition.GroupGuid != Guid.Empty)
            {
                var group = groupStore.Elements.FirstOrDefault(x => x.Guid == alarmDefinition.GroupGuid);
                group?.AddAlarmDefinition(alarmDefinition);
            }
            alarmInfoStore.Add(new AlarmInfo(alarmDefinition));
            buildService.EnqueueBuild(alarmDefinition);
        }

        private void OnAlarmDefinitionRemoved(object sender, AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition.GroupGuid != Guid.Empty)
            {
                var group = groupStore.Elements.FirstOrDefault(x => x.Guid == alarmDefinition.GroupGuid);
                group?.RemoveAlarmDefinition(alarmDefinition);
            }
            alarmPersistenceService.Save();
            // The AlarmInfo to remove is found by comparing its wrapped definition with Equals,
            // and the first match is taken.
            alarmInfoStore.Remove(alarmInfoStore.Elements.FirstOrDefault(x => x.AlarmDefinition.Equals(alarmDefinition)));
            // Deletes the built form of the definition, the counterpart of EnqueueBuild on add and
            // load.
            buildService.DeleteBuild(alarmDefinition);
        }

        private void OnConditionChanged(object sender, AlarmConditionPropertyChangedEventArgs e)
        {
            // A rebuild needs both the condition and its owning definition. The save further down
            // runs either way.
            if (e.AlarmCondition != null && e.AlarmDefinition != null)
            {
                // Only these six condition property names trigger a rebuild; any other condition
                // change is saved but not rebuilt. Names are matched as exact strings, so renaming
                // one of these properties without updating this list stops its rebuilds.
                if (e.PropertyName == "ConditionType" ||
                    e.PropertyName == "Value" ||
                    e.PropertyName == "OperatorType" ||
                    e.PropertyName == "LogicOperatorType" ||
                    e.PropertyName == "ParameterName" ||
                    e.PropertyName == "EventId")
                {
                    buildService.EnqueueBuild(e.AlarmDefinition);
                }
            }

            alarmPersistenceService.Save();
        }

        private void OnPropertyChanged(object sender, AlarmDefinitionPropertyChangedEventArgs e)
        {
            // Replacing a whole condition triggers a rebuild. Other definition properties, such as
            // Name, are only saved.
            if (e.PropertyName == "PrimaryCondition" || e.PropertyName == "SecondaryCondition")
            {
                buildService.EnqueueBuild(e.AlarmDefinition);
            }

            alarmPersistenceService.Save();
        }
    }
}
