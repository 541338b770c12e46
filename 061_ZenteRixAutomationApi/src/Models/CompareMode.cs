using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="CompareMode" /> class contains information about the compare mode of the displays within the stack.
    /// </summary>
    [Guid("5D4E7A0C-F798-4F44-9D23-EA16793A8267")]
    [ProgId("ATLAS10.Models.CompareMode")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ICompareMode))]
    [ComVisible(true)]
    [DataContract]
    public sealed class CompareMode : ModelBase, ICompareMode
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly CompareMode Empty = new CompareMode();

        /// <summary>
        /// Gets or sets a value indicating whether auto-fit is enabled for laps.
        /// </summary>
        [DataMember]
        public bool AutoFitLaps { get; set; }

        /// <summary>
        /// Gets or sets the auto-fit limit.
        /// </summary>
        [DataMember]
        public double AutoFitLimit { get; set; }

        /// <summary>
        /// Gets or sets the lap number associated with this instance.
        /// </summary>
        [DataMember]
        public short LapNumber { get; set; }

        /// <summary>
        /// Gets or sets the lap <see cref="SessionId" /> associated with this instance.
        /// </summary>
        [DataMember]
        public SessionId LapSession { get; set; } = SessionId.Empty; 

        /// <summary>
        /// Gets or sets the timespan offset.
        /// </summary>
        [DataMember]
        public long Offset { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="CompareModeType" /> for this instance.
        /// </summary>
        [DataMember]
        public CompareModeType Type { get; set; }
    }
}
