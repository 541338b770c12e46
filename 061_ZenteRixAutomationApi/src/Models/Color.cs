using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="Color"/> class represents a colour descriptor.
    /// </summary>
    [Guid("5C0EB673-B4FF-4322-8CD7-B3339C5830BF")]
    [ProgId("ATLAS10.Models.Color")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IColor))]
    [ComVisible(true)]
    [DataContract]
    public sealed class Color : ModelBase, IColor
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly Color Empty = new Color();

        /// <summary>
        /// Initialise a new instance of the <see cref="Color"/> class.
        /// </summary>
        public Color()
        {
        }

        /// <summary>
        /// Initialise a new instance of the <see cref="Color"/> class with the specified component values <paramref name="alpha"/>, <paramref name="red"/>, <paramref name="green"/>, and <paramref name="blue"/>.
        /// </summary>
        /// <param name="alpha">
        /// Alpha (opacity) value.
        /// </param>
        /// <param name="red">
        /// Red value.
        /// </param>
        /// <param name="green">
        /// Green value.
        /// </param>
        /// <param name="blue">
        /// Blue value.
        /// </param>
        public Color(byte alpha, byte red, byte green, byte blue)
            : this()
        {
            // The components are stored as given; each byte covers the full 0 to 255 range, e.g.
            // (255, 255, 0, 0) is opaque red.
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>
        /// Gets or sets the Alpha (opacity) component value.
        /// </summary>
        [DataMember]
        public byte Alpha { get; set; }

        /// <summary>
        /// Gets or sets the Blue component value.
        /// </summary>
        [DataMember]
        public byte Blue { get; set; }

        /// <summary>
        /// Gets or sets the Green component value.
        /// </summary>
        [DataMember]
        public byte Green { get; set; }

        /// <summary>
        /// Gets or sets the Red component value.
        /// </summary>
        [DataMember]
        public byte Red { get; set; }
    }
}
