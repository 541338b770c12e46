/*
 * Declares a properties view model that creates an alarm definition within a group or edits an
 * existing one, and exposes a settable close command.
 */
using System.Windows.Input;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmPropertiesViewModel
{
    ICommand CloseCommand { get; set; }

    void CreateAlarmDefinition([NotNull] AlarmGroup alarmGroup);
    
    void EditAlarmDefinition([NotNull] AlarmDefinition alarmDefinition);
}
