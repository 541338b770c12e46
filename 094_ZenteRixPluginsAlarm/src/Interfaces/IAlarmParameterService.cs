/*
 * Declares alarm parameter lookup: get or refresh the parameter list for one alarm, or refresh
 * parameters for a composite session within its container.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmParameterService
{
    IReadOnlyList<AlarmParameter> GetAlarmParameters(AlarmInfo alarmInfo);

    IReadOnlyList<AlarmParameter> RefreshAlarmParameters(AlarmInfo alarmInfo);
    
    void RefreshParameters(CompositeSessionContainerIdentifier containerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier);
}
