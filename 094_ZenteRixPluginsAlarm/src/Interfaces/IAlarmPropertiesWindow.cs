/*
 * Declares a properties window that creates an alarm definition within a given group or edits an
 * existing definition.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmPropertiesWindow : IWindow
{
    void CreateAlarmDefinition([NotNull] AlarmGroup alarmGroup);
    void EditAlarmDefinition([NotNull] AlarmDefinition alarmDefinition);
}
