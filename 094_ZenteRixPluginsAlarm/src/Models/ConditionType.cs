/*
 * Distinguishes an alarm condition on a parameter from one on an event.
 */
namespace ZenteRix.Plugins.Alarm.Models;

internal enum ConditionType
{
    Parameter,
    Event
}
