/*
 * Declares opening the alarm windows: the editor, alarm properties for an existing definition or
 * for a new one in a group, group properties, and the summary view with optional triggered data.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmUIService
{
    void OpenAlarmEditor();
    void OpenAlarmProperties([NotNull] AlarmDefinition alarmDefinition);
    void OpenAlarmProperties([NotNull] AlarmGroup alarmGroup);
    void OpenGroupProperties([NotNull] AlarmGroup group);
    void OpenSummaryView([CanBeNull] IAlarmTriggeredData triggeredData);
}
