/*
 * Store of alarm groups that also reports changes to group properties and to per-set group
 * settings.
 */
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Stores;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmGroupStore : IStore<AlarmGroup>
{
    event EventHandler<GroupSetPropertyChangedEventArgs> GroupSetPropertyChanged;
    event EventHandler<AlarmGroupPropertyChangedEventArgs> PropertyChanged;
}
