using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="Page" /> class contains information about a page within the visual interface.
    /// </summary>
    [Guid("1122B584-A2D6-4EBD-B56B-721D7863AC66")]
    [ProgId("ATLAS10.Models.Page")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IPage))]
    [ComVisible(true)]
    [DataContract]
    public sealed class Page : ModelBase, IPage
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly Page Empty = new Page();

        /// <summary>
        /// Gets or sets the page identifier.
        /// </summary>
        [DataMember]
        public ObjectId Id { get; set; } = ObjectId.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether this page is locked to the current association.
        /// </summary>
        [DataMember]
        public bool IsLockedToCurrentAssociation { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" />.
        /// </summary>
        [DataMember]
        public ObjectId SetId { get; set; } = ObjectId.Empty;

        /// <summary>
        /// Gets or sets the page tab colour.
        /// </summary>
        [DataMember]
        public Color TabColor { get; set; } = Color.Empty;

        /// <summary>
        /// Gets or sets the page title.
        /// </summary>
        [DataMember]
        public string Title { get; set; } = string.Empty;
    }
}
