/*
 * Public event data that wraps an automation-API triggered-alarm DTO and implements
 * IAlarmTriggeredEventArgs, so code outside the plugin can read it.
 */
using DtoModel = ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Api.EventArgs;

namespace ZenteRix.Plugins.Alarm.Events;

public sealed class AlarmTriggeredEventArgs : EventArgs, IAlarmTriggeredEventArgs
{
    public AlarmTriggeredEventArgs(DtoModel.TriggeredAlarm triggeredAlarm)
    {
        TriggeredAlarm = triggeredAlarm;
    }

    public DtoModel.TriggeredAlarm TriggeredAlarm { get; }
}
