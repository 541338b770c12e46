/*
 * Describes one sample request for an alarm session, identified by a Guid, with its requested time
 * range, creation time and pending flag.
 */
using ZenteRix.Api.Core.Data;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSampleRequest
{
    IAlarmSession AlarmSession { get; }

    DateTime Created { get; set; }

    bool Pending { get; set; }

    Guid SampleRequestGuid { get; }

    TimeRange TimeRange { get; }   
}
