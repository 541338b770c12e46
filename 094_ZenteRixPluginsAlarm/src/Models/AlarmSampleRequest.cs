/*
 * Records one request for samples over a time range for an alarm session. It is stamped with its
 * UTC creation time and starts pending; Created and Pending remain settable after construction.
 */
using System;
using ZenteRix.Api.Core.Data;
using ZenteRix.Plugins.Alarm.Interfaces;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmSampleRequest : IAlarmSampleRequest
    {
        public AlarmSampleRequest(IAlarmSession alarmSession, Guid sampleRequestGuid, TimeRange timeRange)
        {
            this.Created = DateTime.UtcNow;
            this.AlarmSession = alarmSession;
            this.SampleRequestGuid = sampleRequestGuid;
            this.TimeRange = timeRange;
            this.Pending = true;
        }

        public IAlarmSession AlarmSession { get; }

        public DateTime Created { get; set; }

        public bool Pending { get; set; }

        public Guid SampleRequestGuid { get; }

        public TimeRange TimeRange { get; }
    }
}
