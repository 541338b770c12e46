/*
 * COM-visible data contract for one alarm occurrence, exposed to COM only through ITriggeredAlarm
 * because no class interface is generated. It records which alarm, set and composite session
 * fired, the time as text and as nanoseconds, and the value.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITriggeredAlarm))]
    [Guid("11AE493B-5A98-4E80-919A-A301A4230E4A")]
    [ProgId("ATLAS10.Models.TriggeredAlarm")]
    [DataContract]
    public sealed class TriggeredAlarm : ModelBase, ITriggeredAlarm
    {
        public static readonly TriggeredAlarm Empty = new TriggeredAlarm();

        [DataMember]
        public ObjectId AlarmId { get; set; }

        [DataMember]
        public ObjectId CompositeSessionId { get; set; }

        /// <summary>
        /// Only Id is initialised, to ObjectId.Empty; the other ids keep their type's default
        /// value.
        /// </summary>
        [DataMember]
        public ObjectId Id { get; set; } = ObjectId.Empty;

        [DataMember]
        public ObjectId SetId { get; set; }

        [DataMember]
        public string Time { get; set; }

        [DataMember]
        public long TimeNs { get; set; }

        [DataMember]
        public double Value { get; set; }
    }
}
