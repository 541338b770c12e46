using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

/// <summary>
/// Store of the parameter set controllers that the alarm parameters are added to.
/// </summary>
internal interface IAlarmParameterSetControllerStore : IStore<AlarmParameterSetController>
{
}
