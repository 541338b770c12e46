using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;
using ZenteRix.Automation.Api.TypeConverters;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// Addresses a set, a composite session in a set, or a session in a composite session; ids
    /// that are not given stay ObjectId.Empty.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISessionId))]
    [TypeConverter(typeof(SessionIdConverter))]
    [DataContract]
    [ProgId("ATLAS10.Models.SessionId")]
    public sealed class SessionId : ModelBase, ISessionId
    {
        /// <summary>
        /// Shared instance; setting its members changes it for every user.
        /// </summary>
        public static readonly SessionId Empty = new SessionId();

        [DataMember]
        public ObjectId CompositeSession { get; set; } = ObjectId.Empty;

        [DataMember]
        public ObjectId Set { get; set; } = ObjectId.Empty;

        [DataMember]
        public ObjectId Session { get; set; } = ObjectId.Empty;

        public bool IsEmpty => CompositeSession.IsEmpty && Set.IsEmpty && Session.IsEmpty;

        /// <summary>
        /// The three-part form "compositeSession;set;session" that SessionIdConverter reads back.
        /// </summary>
        public override string ToString()
        {
            return $"{CompositeSession};{Set};{Session}";
        }
    }
}
