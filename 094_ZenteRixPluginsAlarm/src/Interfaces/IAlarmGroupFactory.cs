/*
 * Contract that creates a new alarm group without any input.
 */
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmGroupFactory
{
    AlarmGroup Create();
}
