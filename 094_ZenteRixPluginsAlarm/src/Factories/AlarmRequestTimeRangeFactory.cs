using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Alarm.Interfaces;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Works out the next live range of an alarm session: from the end of the range queued last
    /// (or the composite session's start when none was queued) to the composite session's end.
    /// </summary>
    internal sealed class AlarmRequestTimeRangeFactory : IAlarmRequestTimeRangeFactory
    {
        public TimeRange Create(IAlarmSession alarmSession, ICompositeSessionController compositeSessionController)
        {
            var start = alarmSession.LastQueuedTimeRange?.End ?? compositeSessionController.StartTime;
            return new TimeRange(start, compositeSessionController.EndTime);
        }
    }
}
