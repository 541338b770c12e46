using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Keeps the run-method switches of every alarm group and definition in the workbook's "Alarms"
    /// section, as two named values: the group and the definition configurations.
    /// </summary>
    internal sealed class AlarmWorkbookConfigurationFactory : IAlarmWorkbookConfigurationFactory
    {
        private const string SectionName = "Alarms";
        private const string GroupConfigurationsValue = "GroupConfigurations";
        private const string DefinitionConfigurationsValue = "DefinitionConfigurations";

        private readonly IAlarmGroupStore alarmGroupStore;
        private readonly IAlarmDefinitionStore alarmDefinitionStore;

        public AlarmWorkbookConfigurationFactory(IAlarmGroupStore alarmGroupStore, IAlarmDefinitionStore alarmDefinitionStore)
        {
            this.alarmGroupStore = alarmGroupStore;
            this.alarmDefinitionStore = alarmDefinitionStore;
        }

        public AlarmWorkbookConfiguration CreateAlarmWorkbookConfiguration()
        {
            // The lists are built at call time, so later changes to the stores do not reach this
            // configuration.
            return new AlarmWorkbookConfiguration
            {
                GroupConfigurations = alarmGroupStore.Elements.Select(AlarmGroupWorkbookConfiguration.CreateFromGroup).ToList(),
                DefinitionConfigurations = alarmDefinitionStore.Elements.Select(AlarmDefinitionWorkbookConfiguration.CreateFromDefinition).ToList()
            };
        }

        public WorkbookSection CreateWorkbookSection(AlarmWorkbookConfiguration alarmWorkbookConfiguration)
        {
            var section = new WorkbookSection { Name = SectionName };
            // These value names must match the ones ReadAlarmWorkbookConfiguration looks up, or
            // the saved switches are not found again.
            section.SetValue(GroupConfigurationsValue, alarmWorkbookConfiguration.GroupConfigurations);
            section.SetValue(DefinitionConfigurationsValue, alarmWorkbookConfiguration.DefinitionConfigurations);
            return section;
        }

        /// <summary>
        /// Null when the workbook has no alarm section, so the alarms keep their own switches.
        /// </summary>
        public AlarmWorkbookConfiguration ReadAlarmWorkbookConfiguration(Workbook workbook)
        {
            // A null section map is treated the same as a map with no "Alarms" entry.
            if (workbook.Sections == null || !workbook.Sections.TryGetValue(SectionName, out var section))
            {
                return null;
            }

            var configuration = new AlarmWorkbookConfiguration();
            // A missing value leaves that list as a new AlarmWorkbookConfiguration has it, so a
            // section holding only group switches still gives a configuration.
            if (section.TryGetValue(GroupConfigurationsValue, out List<AlarmGroupWorkbookConfiguration> groups))
            {
                configuration.GroupConfigurations = groups;
            }

            if (section.TryGetValue(DefinitionConfigurationsValue, out List<AlarmDefinitionWorkbookConfiguration> definitions))
            {
                configuration.DefinitionConfigurations = definitions;
            }

            return configuration;
        }
    }
}
