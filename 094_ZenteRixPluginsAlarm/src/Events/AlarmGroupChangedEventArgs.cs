/*
 * Event data for an alarm definition moving between groups: it carries the moved definition and
 * the group id it had before.
 */
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Events;

internal sealed class AlarmGroupChangedEventArgs : EventArgs
{
    public AlarmGroupChangedEventArgs(AlarmDefinition alarmDefinition, Guid previousGroupId)
    {
        AlarmDefinition = alarmDefinition;
        PreviousGroupId = previousGroupId;
    }

    public AlarmDefinition AlarmDefinition { get; }
    public Guid PreviousGroupId { get; }
}
