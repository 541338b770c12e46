using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="CompositeSession" /> class contains information about a composite session.
    /// </summary>
    [Guid("F7E1F597-427E-45F8-B9C5-999A5E99BA61")]
    [ProgId("ATLAS10.Models.CompositeSession")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ICompositeSession))]
    [ComVisible(true)]
    [DataContract]
    public sealed class CompositeSession : SessionBase, ICompositeSession
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly CompositeSession Empty = new CompositeSession();

        /// <summary>
        /// Gets or sets the <see cref="CompareMode" /> associated with this instance.
        /// </summary>
        [DataMember]
        public CompareMode CompareMode { get; set; } = Models.CompareMode.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether this is the primary session.
        /// </summary>
        [DataMember]
        public bool IsPrimarySession { get; set; }

        /// <summary>
        /// Gets or sets the number of sessions with this instance.
        /// </summary>
        [DataMember]
        public int SessionsCount { get; set; }
    }
}
