using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="NewSessionEvent" /> class contains information about a new session event.
    /// </summary>
    [Guid("FA7009EF-124B-4F9D-92C3-B589E2142006")]
    [ProgId("ATLAS10.Models.NewSessionEvent")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(INewSessionEvent))]
    [ComVisible(true)]
    [DataContract]
    public sealed class NewSessionEvent : ModelBase, INewSessionEvent
    {
        /// <summary>
        /// Gets or sets the <see cref="SessionEvent"/> created.
        /// </summary>
        [DataMember]
        public SessionEvent SessionEvent { get; set; } = Models.SessionEvent.Empty;

        /// <summary>
        /// Gets or sets the <see cref="SessionId"/> for which this session event was created on.
        /// </summary>
        [DataMember]
        public SessionId SessionId { get; set; } = Models.SessionId.Empty;
    }
}
