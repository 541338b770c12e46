/*
 * Declares how the data time range to request for an alarm session is computed from its composite
 * session controller.
 */
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmRequestTimeRangeFactory
{
    TimeRange Create(IAlarmSession alarmSession, ICompositeSessionController compositeSessionController);
}
