/*
 * Declares raising a pop-up for the data of a triggered alarm.
 */
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmPopUpService
{
    void RaisePopUp(AlarmTriggeredData compositeSessionIdentifier);
}
