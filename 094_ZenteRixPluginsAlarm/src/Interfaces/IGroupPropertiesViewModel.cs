/*
 * Declares a group properties view model that edits an alarm group and exposes a settable close
 * command.
 */
using System.Windows.Input;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IGroupPropertiesViewModel
{
    ICommand CloseCommand { get; set; }

    void EditAlarmGroup([NotNull] AlarmGroup alarmGroup);
}
