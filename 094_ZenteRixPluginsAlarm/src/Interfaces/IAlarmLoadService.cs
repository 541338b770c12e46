/*
 * Declares how alarms are loaded, either from a workbook configuration or from explicit
 * definitions and groups for a source, with two events carrying the source once definitions or
 * groups have loaded.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmLoadService
{
    event EventHandler<AlarmSourceType> AlarmDefinitionsLoaded;

    event EventHandler<AlarmSourceType> AlarmGroupsLoaded;

    void Load(AlarmWorkbookConfiguration alarmWorkbookConfiguration);
    void Load(AlarmSourceType source, IEnumerable<AlarmDefinition> alarmDefinitions);
    void Load(AlarmSourceType source, IEnumerable<AlarmGroup> alarmWorkbookConfiguration);
    void LoadAlarmUserConfiguration(AlarmSourceType source);
    void LoadGroupUserConfiguration(AlarmSourceType source);
}
