/*
 * Declares a properties window for editing a given alarm group, which must not be null.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IGroupPropertiesWindow : IWindow
{
    void EditAlarmGroup([NotNull] AlarmGroup alarmGroup);
}
