/*
 * Contract that returns the enabled alarm infos for a composite session container and an alarm run
 * method.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmInfosProvider
{
    IList<AlarmInfo> GetEnabled(ICompositeSessionContainerController compositeSessionContainerController,
                                AlarmRunMethod alarmRunMethod);
}
