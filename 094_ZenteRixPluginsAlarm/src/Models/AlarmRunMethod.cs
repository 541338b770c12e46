/*
 * Enumerates how an alarm run was started; the first three members match ManualAlarmRunMethod in
 * name and value.
 */
namespace ZenteRix.Plugins.Alarm.Models;

internal enum AlarmRunMethod
{
    FromCursorToEnd,
    CurrentTimeBase,
    Session,
    Live,
    SessionLoad
}
