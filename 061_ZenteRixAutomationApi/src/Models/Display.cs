using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="Display" /> class contains information about a specific set of laps within a session.
    /// </summary>
    [Guid("29660DCD-22FF-4977-BC5D-07AB8F0DB295")]
    [ProgId("ATLAS10.Models.Display")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDisplay))]
    [ComVisible(true)]
    [DataContract]
    public sealed class Display : ModelBase, IDisplay
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly Display Empty = new Display();

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" /> of the display.
        /// </summary>
        [DataMember]
        public ObjectId Id { get; set; } = ObjectId.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether this display is live.
        /// </summary>
        [DataMember]
        public bool IsLive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this display is locked to the current association.
        /// </summary>
        [DataMember]
        public bool IsLockedToCurrentAssociation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this display is in overlay mode.
        /// </summary>
        [DataMember]
        public bool IsOverlayMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this display is paused.
        /// </summary>
        [DataMember]
        public bool IsPaused { get; set; }

        /// <summary>
        /// Gets or sets the name of the display as defined in the page layout.
        /// </summary>
        [DataMember]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" /> of the containing page.
        /// </summary>
        [DataMember]
        public ObjectId SetId { get; set; } = ObjectId.Empty;

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        [DataMember]
        public string Type { get; set; } = string.Empty;
    }
}
