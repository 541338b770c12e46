using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{

    /// <summary>
    /// The <see cref="NumericDisplayParameter" /> class contains information displayed on a circular numeric control.
    /// </summary>
    [Guid("2DA0542C-AB00-4659-BFAC-2A7C9AE04AB6")]
    [ProgId("ATLAS10.Models.NumericDisplayParameter")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(INumericDisplayParameter))]
    [ComVisible(true)]
    [DataContract]
    public sealed class NumericDisplayParameter : INumericDisplayParameter
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly NumericDisplayParameter Empty = new NumericDisplayParameter();

        /// <summary>
        /// Gets or sets the value including display formatting rules.
        /// </summary>
        [DataMember]
        public string FormattedValue { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        [DataMember]
        public string Identifier { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <see cref="ObjectId" />.
        /// </summary>
        [DataMember]
        public ObjectId InstanceIdentifier { get; set; } = ObjectId.Empty;

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        [DataMember]
        public string Units { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the value without display formatting applied.
        /// </summary>
        [DataMember]
        public double Value { get; set; }
    }
}
