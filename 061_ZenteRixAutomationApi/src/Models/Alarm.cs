using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="Alarm" /> class contains all the information about an alarm.
    /// </summary>
    [Guid("76C5BFBD-0EE3-474B-85CA-7F455613FCBF")]
    [ProgId("ATLAS10.Models.Alarm")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAlarm))]
    [ComVisible(true)]
    [DataContract]
    public sealed class Alarm : ModelBase, Interfaces.IAlarm
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly Alarm Empty = new Alarm();

        /// <summary>
        /// Gets or sets the alarm conditions.
        /// </summary>
        [DataMember]
        public AlarmConditionBase[] Conditions { get; set; } = null!;

        /// <summary>
        /// Gets or sets the alarm comment.
        /// </summary>
        [DataMember]
        public string Comment { get; set; } = null!;

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" /> of the group to which the alarm belongs.
        /// </summary>
        [DataMember]
        public ObjectId GroupId { get; set; } = null!;

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" /> of the alarm.
        /// </summary>
        [DataMember]
        public ObjectId Id { get; set; } = null!;

        /// <summary>
        /// Gets or sets the <see cref="AlarmAudioWarningType" />.
        /// </summary>
        [DataMember]
        public AlarmAudioWarningType AudioWarning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to evaluate for live sessions.
        /// </summary>
        [DataMember]
        public bool EvaluateForLive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to evaluate for load session.
        /// </summary>
        [DataMember]
        public bool EvaluateForLoadSession { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to evaluate for manual alarms.
        /// </summary>
        [DataMember]
        public bool EvaluateForManual { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log the alarm.
        /// </summary>
        [DataMember]
        public bool Log { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="AlarmLogicOperatorType" />.
        /// </summary>
        [DataMember]
        public AlarmLogicOperatorType LogicOperatorType { get; set; }

        /// <summary>
        /// Gets or sets the alarm name.
        /// </summary>
        [DataMember]
        public string Name { get; set; } = null!;

        /// <summary>
        /// Gets or sets a value indicating whether to popup the alarm.
        /// </summary>
        [DataMember]
        public bool PopUp { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="AlarmPriorityType" />.
        /// </summary>
        [DataMember]
        public AlarmPriorityType Priority { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to raise the event when the alarm is triggered.
        /// </summary>
        [DataMember]
        public bool RaiseEvent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to raise a marker when the alarm is triggered.
        /// </summary>
        [DataMember]
        public bool RaiseMarker { get; set; }

        /// <summary>
        /// Gets or sets the re-trigger period.
        /// </summary>
        [DataMember]
        public int ReTriggerPeriod { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to suspend on first occurrence.
        /// </summary>
        [DataMember]
        public bool SuspendOnFirstOccurrence { get; set; }

        /// <summary>
        /// Gets or sets the trigger period.
        /// </summary>
        [DataMember]
        public int TriggerPeriod { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to warn when the alarm is triggered.
        /// </summary>
        [DataMember]
        public bool Warn { get; set; }
    }
}
