/*
 * Payload that pairs a loaded CompositeSession with its Set. It is serialized as a data contract
 * and exposed to COM through ISessionLoaded.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISessionLoaded))]
    [DataContract]
    [Guid("123DAF56-8F49-452A-96F9-6A29B2404706")]
    [ProgId("ATLAS10.Models.SessionLoaded")]
    public sealed class SessionLoaded : ModelBase, ISessionLoaded
    {
        /// <summary>
        ///     Gets or sets the <see cref="CompositeSession" /> instance.
        /// </summary>
        [DataMember]
        public CompositeSession Session { get; set; } = CompositeSession.Empty;

        /// <summary>
        /// Set starts at the shared Set.Empty instance, just as Session starts at
        /// CompositeSession.Empty, so neither is null on a new object.
        /// </summary>
        [DataMember]
        public Set Set { get; set; } = Set.Empty;
    }
}
