/*
 * Adds alarm groups and alarm definitions to their stores, then overlays their three EvaluateFor
 * flags from two configuration sources. The batch Load calls add each item through a private Load.
 * That Load skips any item whose Guid is already stored, gives clashing names a numbered suffix,
 * and raises a loaded event for the source once the batch ends. The workbook Load keeps its
 * configuration and copies flags onto every group and definition already in the stores. The user
 * configuration loads copy stored flags onto elements with matching Guids and ask the
 * configuration service to remove entries that match nothing.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Api.Core.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal sealed class AlarmLoadService : IAlarmLoadService
    {
        private readonly IAlarmDefinitionStore alarmDefinitionStore;

        private readonly IAlarmGroupStore alarmGroupStore;

        private readonly IAlarmsConfigurationService alarmsConfigurationService;

        private readonly ILogger logger;

        /// <summary>
        /// Stays null until the workbook Load runs. The ApplyWorkbookConfiguration methods leave
        /// elements untouched while it is null, and elements added later by the batch Load calls do
        /// not get these flags applied.
        /// </summary>
        private AlarmWorkbookConfiguration workbookConfiguration;

        public AlarmLoadService(IAlarmDefinitionStore alarmDefinitionStore, IAlarmGroupStore alarmGroupStore, IAlarmsConfigurationService alarmsConfigurationService, ILogger logger)
        {
            this.alarmsConfigurationService = alarmsConfigurationService;
            this.alarmDefinitionStore = alarmDefinitionStore;
            this.alarmGroupStore = alarmGroupStore;
            this.logger = logger;
        }

        public event EventHandler<AlarmSourceType> AlarmDefinitionsLoaded;

        public event EventHandler<AlarmSourceType> AlarmGroupsLoaded;

        /// <summary>
        /// Raises AlarmDefinitionsLoaded after the loop even when every item was skipped or the
        /// sequence was empty. A null item throws partway through, so the event is not raised,
        /// while definitions added earlier stay in the store.
        /// </summary>
        public void Load(AlarmSourceType source, IEnumerable<AlarmDefinition> alarmsDefinitions)
        {
            foreach (AlarmDefinition alarmsDefinition in alarmsDefinitions)
            {
                Load(alarmsDefinition);
            }
            this.AlarmDefinitionsLoaded?.Invoke(this, source);
        }

        public void Load(AlarmSourceType source, IEnumerable<AlarmGroup> alarmGroups)
        {
            foreach (AlarmGroup alarmGroup in alarmGroups)
            {
                Load(alarmGroup);
            }
            this.AlarmGroupsLoaded?.Invoke(this, source);
        }

        /// <summary>
        /// The field must be assigned before the loops run, because both ApplyWorkbookConfiguration
        /// overloads read it rather than taking it as an argument.
        /// </summary>
        public void Load(AlarmWorkbookConfiguration alarmWorkbookConfiguration)
        {
            workbookConfiguration = alarmWorkbookConfiguration;
            foreach (AlarmGroup element in alarmGroupStore.Elements)
            {
                ApplyWorkbookConfiguration(element);
            }
            foreach (AlarmDefinition element2 in alarmDefinitionStore.Elements)
            {
                ApplyWorkbookConfiguration(element2);
            }
        }

        /// <summary>
        /// When LoadAlarms returns false, nothing is applied and nothing is removed.
        /// </summary>
        public void LoadAlarmUserConfiguration(AlarmSourceType source)
        {
            if (alarmsConfigurationService.LoadAlarms(source, out IList<AlarmUserConfigItem> alarmUserConfigItems))
            {
                ApplyUserConfigurations(source, alarmUserConfigItems);
            }
        }

        public void LoadGroupUserConfiguration(AlarmSourceType source)
        {
            if (alarmsConfigurationService.LoadGroups(source, out IList<GroupUserConfigItem> groupUserConfigItems))
            {
                ApplyUserConfigurations(source, groupUserConfigItems);
            }
        }

        /// <summary>
        /// Finds the first group whose Guid equals the item's Identifier. A false return tells the
        /// caller that the item matches no loaded group.
        /// </summary>
        private bool ApplyUserConfiguration(GroupUserConfigItem groupUserConfigItem)
        {
            AlarmGroup alarmGroup = alarmGroupStore.Elements.FirstOrDefault((AlarmGroup x) => x.Guid == groupUserConfigItem.Identifier);
            if (alarmGroup == null)
            {
                return false;
            }
            alarmGroup.EvaluateForLive = groupUserConfigItem.EvaluateForLive;
            alarmGroup.EvaluateForManual = groupUserConfigItem.EvaluateForManual;
            alarmGroup.EvaluateForLoadSession = groupUserConfigItem.EvaluateForLoadSession;
            return true;
        }

        private bool ApplyUserConfiguration(AlarmUserConfigItem alarmUserConfigItem)
        {
            AlarmDefinition alarmsDefinition = alarmDefinitionStore.Elements.FirstOrDefault((AlarmDefinition x) => x.Guid == alarmUserConfigItem.Identifier);
            if (alarmsDefinition == null)
            {
                return false;
            }
            alarmsDefinition.EvaluateForLive = alarmUserConfigItem.EvaluateForLive;
            alarmsDefinition.EvaluateForManual = alarmUserConfigItem.EvaluateForManual;
            alarmsDefinition.EvaluateForLoadSession = alarmUserConfigItem.EvaluateForLoadSession;
            return true;
        }

        /// <summary>
        /// Applies each item and collects the unmatched ones, then removes them from the stored
        /// configuration in a single call, made only when at least one was collected. Example: with
        /// three items of which one has an unknown Identifier, two definitions get their flags and
        /// RemoveAlarms receives a list of one.
        /// </summary>
        private void ApplyUserConfigurations(AlarmSourceType source, IEnumerable<AlarmUserConfigItem> alarmUserConfigItems)
        {
            List<AlarmUserConfigItem> list = new List<AlarmUserConfigItem>();
            foreach (AlarmUserConfigItem alarmUserConfigItem in alarmUserConfigItems)
            {
                if (!ApplyUserConfiguration(alarmUserConfigItem))
                {
                    list.Add(alarmUserConfigItem);
                }
            }
            if (list.Any())
            {
                alarmsConfigurationService.RemoveAlarms(source, list);
            }
        }

        private void ApplyUserConfigurations(AlarmSourceType source, IEnumerable<GroupUserConfigItem> groupsUserConfigItems)
        {
            List<GroupUserConfigItem> list = new List<GroupUserConfigItem>();
            foreach (GroupUserConfigItem groupsUserConfigItem in groupsUserConfigItems)
            {
                if (!ApplyUserConfiguration(groupsUserConfigItem))
                {
                    list.Add(groupsUserConfigItem);
                }
            }
            if (list.Any())
            {
                alarmsConfigurationService.RemoveGroups(source, list);
            }
        }

        /// <summary>
        /// A null configuration, null GroupConfigurations or no entry with this Guid all end in an
        /// early return that leaves the group unchanged. A match overwrites all three flags
        /// together.
        /// </summary>
        private void ApplyWorkbookConfiguration(AlarmGroup alarmGroup)
        {
            AlarmWorkbookConfiguration alarmWorkbookConfiguration = workbookConfiguration;
            AlarmGroupWorkbookConfiguration alarmGroupWorkbookConfiguration = alarmWorkbookConfiguration?.GroupConfigurations?.FirstOrDefault((AlarmGroupWorkbookConfiguration x) => x.Guid == alarmGroup.Guid);
            if (alarmGroupWorkbookConfiguration == null)
            {
                return;
            }
            alarmGroup.EvaluateForLive = alarmGroupWorkbookConfiguration.EvaluateForLive;
            alarmGroup.EvaluateForManual = alarmGroupWorkbookConfiguration.EvaluateForManual;
            alarmGroup.EvaluateForLoadSession = alarmGroupWorkbookConfiguration.EvaluateForLoadSession;
        }

        private void ApplyWorkbookConfiguration(AlarmDefinition alarmDefinition)
        {
            AlarmWorkbookConfiguration alarmWorkbookConfiguration = workbookConfiguration;
            AlarmDefinitionWorkbookConfiguration alarmDefinitionWorkbookConfiguration = alarmWorkbookConfiguration?.DefinitionConfigurations?.FirstOrDefault((AlarmDefinitionWorkbookConfiguration x) => x.Guid == alarmDefinition.Guid);
            if (alarmDefinitionWorkbookConfiguration == null)
            {
                return;
            }
            alarmDefinition.EvaluateForLive = alarmDefinitionWorkbookConfiguration.EvaluateForLive;
            alarmDefinition.EvaluateForManual = alarmDefinitionWorkbookConfiguration.EvaluateForManual;
            alarmDefinition.EvaluateForLoadSession = alarmDefinitionWorkbookConfiguration.EvaluateForLoadSession;
        }

        /// <summary>
        /// Checks run in this order: a null argument throws, a missing parent group logs a warning
        /// and skips, and an already loaded Guid logs a warning and skips. Only after these checks
        /// does the name get made unique within its group.
        /// </summary>
        private void Load(AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition == null)
            {
                throw new ArgumentNullException("alarmDefinition");
            }
            if (alarmGroupStore.Elements.FirstOrDefault((AlarmGroup x) => x.Guid == alarmDefinition.GroupGuid) == null)
            {
                logger.Warning(string.Format(Resources.LoadAlarmFailedDueToMissingGroup, alarmDefinition.Guid, alarmDefinition.Name, alarmDefinition.GroupGuid));
                return;
            }
            if (alarmDefinitionStore.Elements.FirstOrDefault((AlarmDefinition x) => x.Guid == alarmDefinition.Guid) != null)
            {
                logger.Warning(string.Format(Resources.LoadAlarmFailedBecauseAlarmIsAlreadyLoaded, alarmDefinition.Guid, alarmDefinition.Name));
                return;
            }
            // The suffix is always appended to the original name, so it never stacks. Example: if
            // "Overheat" and "Overheat (1)" already exist in the same group, the loop tries
            // "Overheat", then "Overheat (1)", and stops at "Overheat (2)".
            int suffix = 0;
            string name = alarmDefinition.Name;
            while (alarmDefinitionStore.Elements.FirstOrDefault((AlarmDefinition x) => x.GroupGuid == alarmDefinition.GroupGuid && x.Name == name) != null)
            {
                name = $"{alarmDefinition.Name} ({++suffix})";
            }
            // Renames the caller's object itself before it is handed to the store.
            alarmDefinition.Name = name;
            alarmDefinitionStore.AddFromFile(alarmDefinition);
        }

        /// <summary>
        /// Same scheme as for definitions, but with no parent check, and names must be unique
        /// across all groups rather than within one.
        /// </summary>
        private void Load(AlarmGroup alarmGroup)
        {
            if (alarmGroup == null)
            {
                throw new ArgumentNullException("alarmGroup");
            }
            if (alarmGroupStore.Elements.FirstOrDefault((AlarmGroup x) => x.Guid == alarmGroup.Guid) != null)
            {
                logger.Warning(string.Format(Resources.LoadAlarmGroupFailedBecauseGroupIsAlreadyLoaded, alarmGroup.Guid, alarmGroup.Name));
                return;
            }
            int suffix = 0;
            string name = alarmGroup.Name;
            while (alarmGroupStore.Elements.FirstOrDefault((AlarmGroup x) => x.Name == name) != null)
            {
                name = $"{alarmGroup.Name} ({++suffix})";
            }
            alarmGroup.Name = name;
            alarmGroupStore.AddFromFile(alarmGroup);
        }
    }
}
