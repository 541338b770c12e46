/*
 * Holds a start time, an end time and a cursor point, all as longs, together with an ObjectId, and
 * is exposed to COM through ITimeBase. Each long has an unserialized Vba double mirror that reads
 * and writes the same value.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITimeBase))]
    [DataContract]
    [Guid("DA04D079-6105-4638-9CAA-BC60B12F157C")]
    [ProgId("ATLAS10.Models.TimeBase")]
    public sealed class TimeBase : ModelBase, ITimeBase
    {
        [DataMember]
        public ObjectId Id { get; set; } = ObjectId.Empty;

        [DataMember]
        public long CursorPoint { get; set; }

        public double CursorPointVba
        {
            get => CursorPoint;
            // Each Vba setter casts to long and drops any fraction, so 250.9 stores 250. The three
            // times are set independently of one another.
            set => CursorPoint = (long)value;
        }

        [DataMember]
        public long EndTime { get; set; }

        public double EndTimeVba
        {
            get => EndTime;
            set => EndTime = (long)value;
        }

        [DataMember]
        public long StartTime { get; set; }

        public double StartTimeVba
        {
            get => StartTime;
            set => StartTime = (long)value;
        }

        public static readonly TimeBase Empty = new();
    }
}
