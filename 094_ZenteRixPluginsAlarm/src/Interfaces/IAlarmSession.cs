/*
 * Holds the evaluation state of one alarm on one composite session. It records the alarm, its
 * container and session, how the run was started, and the session epoch. It also keeps running
 * bookkeeping between evaluations: the last data and whether it was empty, the last queued range
 * and request, the last trigger and true times, and the trigger count.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces; 

internal interface IAlarmSession
{
    bool Active { get; set; }
 
    AlarmInfo AlarmInfo { get; }

    AlarmRunMethod AlarmRunMethod { get; }

    CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

    CompositeSessionIdentifier CompositeSessionIdentifier { get; }

    TimedSampleData LastData { get; set; }
    
    bool LastDataWasEmpty { get; set; }

    ZenteRix.Api.Core.Data.TimeRange? LastQueuedTimeRange { get; set; }

    IAlarmSampleRequest LastRequest { get; set; }

    long? LastTriggeredTime { get; set; }

    long? LastTrueTime { get; set; }
    
    DateTime? SessionEpoch { get; }

    Guid SessionGuid { get; }

    bool Suspended { get; }

    long TriggeredCount { get; set; }
}
