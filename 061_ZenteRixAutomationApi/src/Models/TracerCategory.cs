/*
 * Named tracing category with an on/off flag. A new instance has an empty name and tracing
 * switched off.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Models
{
    [DataContract]
    public class TracerCategory : ModelBase
    {
        [DataMember]
        public bool IsTracingEnabled { get; set; }

        [DataMember]
        public string Name { get; set; } = string.Empty;

        public static readonly TracerCategory Empty = new();
    }
}
