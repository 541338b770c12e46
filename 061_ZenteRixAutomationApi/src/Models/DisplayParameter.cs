using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="DisplayParameter" /> class contains information about a parameter within a <see cref="Models.Display" />.
    /// </summary>
    [Guid("AEECBE70-ED84-40F4-B523-3AA767C6FA99")]
    [ProgId("ATLAS10.Models.DisplayParameter")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDisplayParameter))]
    [ComVisible(true)]
    [DataContract]
    public sealed class DisplayParameter : ParameterBase, IDisplayParameter
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly DisplayParameter Empty = new DisplayParameter();

        /// <summary>
        /// Gets or sets the display maximum.
        /// </summary>
        [DataMember]
        public double DisplayMax { get; set; }

        /// <summary>
        /// Gets or sets the display minimum.
        /// </summary>
        [DataMember]
        public double DisplayMin { get; set; }

        /// <summary>
        /// Gets or sets the distribution bottom.
        /// </summary>
        [DataMember]
        public double DistributionBottom { get; set; }

        /// <summary>
        /// Gets or set the distribution top.
        /// </summary>
        [DataMember]
        public double DistributionTop { get; set; }

        /// <summary>
        /// Gets or sets the frequency.
        /// </summary>
        [DataMember]
        public double Frequency { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to interpolate values.
        /// </summary>
        [DataMember]
        public bool Interpolate { get; set; }

        /// <summary>
        /// Gets or sets the warning maximum.
        /// </summary>
        [DataMember]
        public double WarningMax { get; set; }

        /// <summary>
        /// Gets or sets the warning minimum.
        /// </summary>
        [DataMember]
        public double WarningMin { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ParameterYScaleMode" />.
        /// </summary>
        [DataMember]
        public ParameterYScaleMode YScale { get; set; }
    }
}
