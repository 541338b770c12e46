/*
 * Enumerates the build states of an alarm; Unknown is the default value 0.
 */
namespace ZenteRix.Plugins.Alarm.Models;

internal enum AlarmBuildStatus
{
    Unknown,
    Pending,
    Failed,
    Built,
    Validated
}
