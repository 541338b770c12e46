/*
 * Payload that identifies a removed session by its SessionId, which starts as SessionId.Empty. It
 * is serialized as a data contract and exposed to COM through ISessionRemoved.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISessionRemoved))]
    [DataContract]
    [Guid("52093CEB-FE37-4F67-B21B-2CDD58977E22")]
    [ProgId("ATLAS10.Models.SessionRemoved")]
    public sealed class SessionRemoved : ModelBase, ISessionRemoved
    {
        /// <summary>
        ///     Gets or sets the session identifier.
        /// </summary>
        [DataMember]
        public SessionId Id { get; set; } = SessionId.Empty;
    }
}
