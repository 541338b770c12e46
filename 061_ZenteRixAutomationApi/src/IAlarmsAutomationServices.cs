/*
 * In-process alarm API that reads single alarms by id, all alarms and triggered alarms, and raises
 * AlarmTriggered when one fires.
 */
using System;
using ZenteRix.Automation.Api.EventArgs;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    public interface IAlarmsAutomationServices : IAutomationServices
    {
        event EventHandler<IAlarmTriggeredEventArgs> AlarmTriggered;

        Alarm GetAlarm(ObjectId objectId);

        Alarm[] GetAlarms();

        TriggeredAlarm[] GetTriggeredAlarms();
    }
}
