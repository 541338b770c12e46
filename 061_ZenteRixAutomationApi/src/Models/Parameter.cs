using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="Parameter" /> class contains information about a parameter.
    /// </summary>
    [Guid("09970A81-1A03-4780-B2FD-5E2926F151C9")]
    [ProgId("ATLAS10.Models.Parameter")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IParameter))]
    [ComVisible(true)]
    [DataContract]
    public sealed class Parameter : ParameterBase, IParameter
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly Parameter Empty = new Parameter();

        /// <summary>
        /// Gets or sets the parameter index.
        /// </summary>
        [DataMember]
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        [DataMember]
        public double Maximum { get; set; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        [DataMember]
        public double Minimum { get; set; }
    }
}
