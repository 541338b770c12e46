using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// One named session detail; Value is the text form, Type and Assembly name the value's type.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISessionDetail))]
    [DataContract]
    [ProgId("ATLAS10.Models.SessionDetail")]
    public sealed class SessionDetail : ModelBase, ISessionDetail
    {
        [DataMember]
        public string Assembly { get; set; } = string.Empty;

        [DataMember]
        public string Name { get; set; } = string.Empty;

        [DataMember]
        public string Type { get; set; } = string.Empty;

        [DataMember]
        public string Value { get; set; } = string.Empty;
    }
}
