using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="AlarmParameterCondition" /> class contains information about parameter-based alarm conditions.
    /// </summary>
    [Guid("5A4575FC-89DA-4620-8C3E-F7479B387893")]
    [ProgId("ATLAS10.Models.AlarmParameterCondition")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAlarmParameterCondition))]
    [ComVisible(true)]
    [DataContract]
    public sealed class AlarmParameterCondition : AlarmConditionBase, IAlarmParameterCondition
    {
        /// <summary>
        /// Gets or sets the <see cref="AlarmOperatorType" />.
        /// </summary>
        [DataMember]
        public AlarmOperatorType OperatorType { get; set; }

        /// <summary>
        /// Gets or sets the parameter identifier.
        /// </summary>
        [DataMember]
        public string ParameterIdentifier { get; set; } = null!;

        /// <summary>
        /// Gets or sets the alarm condition value.
        /// </summary>
        [DataMember]
        public string Value { get; set; } = null!;
    }
}
