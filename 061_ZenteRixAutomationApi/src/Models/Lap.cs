using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="Lap" /> structure contains information about a lap.
    /// </summary>
    [Guid("69E9A9CB-8B34-4214-83E0-67C0E9B5D8F8")]
    [ProgId("ATLAS10.Models.Lap")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ILap))]
    [ComVisible(true)]
    [DataContract]
    public sealed class Lap : ModelBase, ILap
    {
        /// <summary>
        /// The empty value of a <see cref="Lap" />.
        /// </summary>
        public static readonly Lap Empty = new Lap();

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        [DataMember]
        public long EndTime { get; set; }

        /// <summary>
        /// Gets or sets the backing variable handler for the <see cref="EndTime"/> property - Vba.
        /// </summary>
        public double EndTimeVba { get => EndTime; set => EndTime = (long)value; }

        /// <summary>
        /// Gets or sets the lap identifier.
        /// </summary>
        [DataMember]
        public int LapId { get; set; }

        /// <summary>
        /// Gets or sets the lap time.
        /// </summary>
        [DataMember]
        public long LapTime { get; set; }

        /// <summary>
        /// Gets or sets the backing variable handler for the <see cref="LapTime"/> property - Vba.
        /// </summary>
        public double LapTimeVba { get => LapTime; set => LapTime = (long)value; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the lap number.
        /// </summary>
        [DataMember]
        public short Number { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        [DataMember]
        public long StartTime { get; set; }

        /// <summary>
        /// Gets or sets the backing variable handler for the <see cref="StartTime"/> property - Vba.
        /// </summary>
        public double StartTimeVba { get => StartTime; set => StartTime = (long)value; }

        /// <summary>
        /// Gets or sets the <see cref="TriggerSource" />.
        /// </summary>
        [DataMember]
        public TriggerSource TriggerSource { get; set; }
    }
}
