using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="NewLap" /> class contains information about a new lap.
    /// </summary>
    [Guid("8275FF81-9883-4E27-A61D-92945A4A4A0A")]
    [ProgId("ATLAS10.Models.NewLap")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(INewLap))]
    [ComVisible(true)]
    [DataContract]
    public sealed class NewLap : ModelBase, INewLap
    {
        /// <summary>
        /// Gets or sets the <see cref="ILap"/> created.
        /// </summary>
        [DataMember]
        public Lap Lap { get; set; } = Models.Lap.Empty;

        /// <summary>
        /// Gets or sets the <see cref="SessionId"/> for which this lap was created on.
        /// </summary>
        [DataMember]
        public SessionId SessionId { get; set; } = Models.SessionId.Empty;
    }
}
