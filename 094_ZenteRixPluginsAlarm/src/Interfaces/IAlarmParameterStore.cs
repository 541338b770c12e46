using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

/// <summary>
/// Store of the parameters that the built alarms read.
/// </summary>
internal interface IAlarmParameterStore : IStore<AlarmParameter>
{
}
