/*
 * Store of alarm definitions that also reports condition changes, property changes and moves
 * between groups.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Stores;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmDefinitionStore : IStore<AlarmDefinition>
{
    event EventHandler<AlarmConditionPropertyChangedEventArgs> ConditionChanged;
    event EventHandler<AlarmGroupChangedEventArgs> ElementGroupChanged;
    event EventHandler<AlarmDefinitionPropertyChangedEventArgs> PropertyChanged;

    /// <summary>
    /// Takes the group id the definition had before the move, matching
    /// AlarmGroupChangedEventArgs.PreviousGroupId.
    /// </summary>
    void UpdateAlarmDefinitionGroup(AlarmDefinition alarmDefinition, Guid previousGroupId);
}
