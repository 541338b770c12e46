/*
 * Enumerates the manual run methods; these share names and values 0 to 2 with the first three
 * members of AlarmRunMethod.
 */
namespace ZenteRix.Plugins.Alarm.Models;

internal enum ManualAlarmRunMethod
{
    FromCursorToEnd,
    CurrentTimeBase,
    Session
}
