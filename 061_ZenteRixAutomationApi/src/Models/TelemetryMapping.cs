/*
 * Pairs a recorder's ObjectId with a SessionId. It is serialized as a data contract and exposed to
 * COM through ITelemetryMapping.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITelemetryMapping))]
    [DataContract]
    [Guid("7951D6FB-92AA-4697-B539-78E66EFC6810")]
    [ProgId("ATLAS10.Models.TelemetryMapping")]
    public sealed class TelemetryMapping : ModelBase, ITelemetryMapping
    {
        /// <summary>
        /// Both ids start at their Empty values. This type has no static Empty instance.
        /// </summary>
        [DataMember]
        public ObjectId RecorderId { get; set; } = ObjectId.Empty;

        [DataMember]
        public SessionId SessionId { get; set; } = SessionId.Empty;
    }
}
