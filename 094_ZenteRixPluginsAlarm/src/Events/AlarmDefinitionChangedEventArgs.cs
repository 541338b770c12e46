/*
 * Event data carrying the alarm definition that changed, set once in the constructor.
 */
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Events;

internal sealed class AlarmDefinitionChangedEventArgs : EventArgs
{
    public AlarmDefinitionChangedEventArgs(AlarmDefinition alarmDefinition)
    {
        AlarmDefinition = alarmDefinition;
    }

    public AlarmDefinition AlarmDefinition { get; }
}
