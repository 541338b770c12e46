/*
 * Declares how alarm runs are queued: for a session over an explicit time range, manually by run
 * method, live for a composite session, or when a session loads into a composite session.
 */
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmService
{
    void Enqueue(IAlarmSession alarmSession, TimeRange timeRange);
    void EnqueueAlarmRun(ManualAlarmRunMethod manualMethod);
    void EnqueueLiveAlarmRun(ICompositeSessionController compositeSessionController);
    void EnqueueLoadSessionAlarmRun(ICompositeSessionController compositeSessionController, ISessionController sessionController);
}
