using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// Base class for alarm conditions.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AlarmParameterCondition))]
    [KnownType(typeof(AlarmEventCondition))]
    public abstract class AlarmConditionBase : ModelBase
    {
        /// <summary>
        /// Gets or sets the <see cref="AlarmConditionType" />.
        /// </summary>
        [DataMember]
        public AlarmConditionType ConditionType { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" /> of the condition.
        /// </summary>
        [DataMember]
        public ObjectId Id { get; set; } = null!;
    }
}
