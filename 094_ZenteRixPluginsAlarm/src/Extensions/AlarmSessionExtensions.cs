/*
 * Helpers that read and advance an alarm session's position: where a run starts and which sample
 * becomes its last data.
 */
namespace ZenteRix.Plugins.Alarm.Extensions;

using Interfaces;
using Models;

internal static class AlarmSessionExtensions
{
    /// <summary>
    /// Uses the time of the last stored sample first, then the start of the last request's range,
    /// and otherwise 0.
    /// </summary>
    public static long RunStartTime(this IAlarmSession session)
    {
        if (session.LastData != null)
            return session.LastData.TimeNs;
        var lastRequest = session.LastRequest;
        if (lastRequest != null)
            return lastRequest.TimeRange.Start;
        return 0;
    }
    
    public static bool IsEventAlarm(this IAlarmSession session)
    {
        return session.AlarmInfo.AlarmDefinition.PrimaryCondition.ConditionType == ConditionType.Event;
    }
    
    /// <summary>
    /// Event alarms keep their previous LastData unless an active sample exists. Other alarms take
    /// the final sample, and Last() throws on an empty list.
    /// </summary>
    public static void SetLastData(this IAlarmSession session, IReadOnlyList<TimedSampleData> timedDatas)
    {
        if (session.IsEventAlarm())
        {
            if (timedDatas.TryGetLastActive(out var lastActive))
                session.LastData = lastActive;
        }
        else
            session.LastData = timedDatas.Last();
    }
}
