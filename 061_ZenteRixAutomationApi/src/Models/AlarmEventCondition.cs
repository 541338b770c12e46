using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="AlarmEventCondition" /> class contains information about event-based alarm conditions.
    /// </summary>
    [Guid("981FE3E4-C4D1-4688-BDDF-10A8EAC2D5DD")]
    [ProgId("ATLAS10.Models.AlarmEventCondition")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAlarmEventCondition))]
    [ComVisible(true)]
    [DataContract]
    public sealed class AlarmEventCondition : AlarmConditionBase, IAlarmEventCondition
    {
        /// <summary>
        /// Gets or sets the event identifier.
        /// </summary>
        [DataMember]
        public string EventId { get; set; } = null!;
    }
}
