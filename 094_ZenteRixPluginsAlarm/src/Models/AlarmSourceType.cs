/*
 * Distinguishes primary from external alarm sources; Primary is the default value 0.
 */
namespace ZenteRix.Plugins.Alarm.Models;

internal enum AlarmSourceType
{
    Primary,
    External
}
