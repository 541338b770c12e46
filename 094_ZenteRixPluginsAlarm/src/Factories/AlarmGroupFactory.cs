using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Creates a new, empty group of the user's own alarms, named with the group's friendly name.
    /// </summary>
    internal sealed class AlarmGroupFactory : IAlarmGroupFactory
    {
        public AlarmGroup Create()
        {
            return new AlarmGroup { Name = Resources.GroupFriendlyName, AlarmSource = AlarmSourceType.Primary };
        }
    }
}
