/*
 * Declares a client contract that returns the defined alarms and the triggered alarms as arrays.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [Guid("782D9D71-729C-4A0C-99B8-F7B4A1143CCB")]
    public interface IAlarmsServiceClient
    {
        Alarm[] GetAlarms();

        TriggeredAlarm[] GetTriggeredAlarms();
    }
}
