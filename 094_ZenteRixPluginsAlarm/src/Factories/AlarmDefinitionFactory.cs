using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Creates a new alarm definition for a group: it takes the group's Guid and source, and each
    /// run method is on unless the group has it switched off.
    /// </summary>
    internal sealed class AlarmDefinitionFactory : IAlarmDefinitionFactory
    {
        public AlarmDefinition Create(AlarmGroup alarmGroup)
        {
            return new AlarmDefinition
            {
                Name = Resources.AlarmFriendlyName,
                GroupGuid = alarmGroup.Guid,
                AlarmSource = alarmGroup.AlarmSource,
                EvaluateForLive = alarmGroup.EvaluateForLive ?? true,
                EvaluateForManual = alarmGroup.EvaluateForManual ?? true,
                EvaluateForLoadSession = alarmGroup.EvaluateForLoadSession ?? true
            };
        }
    }
}
