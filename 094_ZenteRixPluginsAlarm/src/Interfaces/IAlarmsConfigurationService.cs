/*
 * Declares per-source user configuration for alarms and groups. The load methods return a bool and
 * hand their items out through out parameters, save returns a bool, and the remove methods take
 * lists of items.
 */
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmsConfigurationService
{
    bool LoadAlarms(AlarmSourceType source, out IList<AlarmUserConfigItem> alarms);
    bool LoadGroups(AlarmSourceType source, out IList<GroupUserConfigItem> groups);
    bool Save(AlarmSourceType source, AlarmUserConfigContent alarmUserConfigContent);
    void RemoveAlarms(AlarmSourceType source, IList<AlarmUserConfigItem> alarmUserConfigItems);
    void RemoveGroups(AlarmSourceType source, IList<GroupUserConfigItem> alarmUserConfigItems);
}
