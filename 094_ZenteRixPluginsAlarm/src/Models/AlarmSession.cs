/*
 * Holds the running state of one alarm evaluated in one composite session: the last data seen, the
 * last queued range and request, the trigger times and the trigger count. Each instance gets a new
 * SessionGuid. The session listens to its alarm definition, and any property change there clears
 * the trigger time and the active flag, which also ends suspension.
 */
using System;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmSession : IAlarmSession
    {
        public AlarmSession(AlarmInfo alarmInfo, CompositeSessionIdentifier compositeSessionIdentifier, DateTime? sessionEpoch, AlarmRunMethod alarmRunMethod, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            this.CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            this.AlarmInfo = alarmInfo;
            this.CompositeSessionIdentifier = compositeSessionIdentifier;
            this.SessionEpoch = sessionEpoch;
            this.AlarmRunMethod = alarmRunMethod;
            this.SessionGuid = Guid.NewGuid();

            alarmInfo.AlarmDefinition.PropertyChanged += this.AlarmDefinition_PropertyChanged;
        }

        public bool Active { get; set; }

        public AlarmInfo AlarmInfo { get; }

        public AlarmRunMethod AlarmRunMethod { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        public TimedSampleData LastData { get; set; }

        /// <summary>
        /// Starts true because no data has been received yet.
        /// </summary>
        public bool LastDataWasEmpty { get; set; } = true;

        public TimeRange? LastQueuedTimeRange { get; set; }

        public IAlarmSampleRequest LastRequest { get; set; }

        public long? LastTriggeredTime { get; set; }

        public long? LastTrueTime { get; set; }

        public DateTime? SessionEpoch { get; }

        public Guid SessionGuid { get; }

        /// <summary>
        /// True only when the definition asks to suspend on first occurrence and a trigger time has
        /// been recorded; clearing LastTriggeredTime makes it false again.
        /// </summary>
        public bool Suspended => this.AlarmInfo.AlarmDefinition.SuspendOnFirstOccurrence && this.LastTriggeredTime.HasValue;

        public long TriggeredCount { get; set; }

        /// <summary>
        /// Reacts to every property change, whichever property it was, by resetting trigger state;
        /// TriggeredCount and the last-data fields are left unchanged.
        /// </summary>
        private void AlarmDefinition_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.LastTriggeredTime = null;
            this.Active = false;
        }
    }
}
