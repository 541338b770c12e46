/*
 * Block of samples for one parameter, held as parallel arrays of values, status flags and long
 * timestamps, plus a sample count, and exposed to COM through IParameterValues. The Vba properties
 * are not data members. They reshape the serialized arrays into int and double forms and write
 * back through the real properties, so both views read and write the same storage.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IParameterValues))]
    [DataContract]
    [Guid("DEAC52D7-1ED2-4952-88ED-21A362043475")]
    [ProgId("ATLAS10.Models.ParameterValues")]
    public sealed class ParameterValues : ModelBase, IParameterValues
    {
        /// <summary>
        /// These shared zero-length arrays are the defaults for every new instance, so a new
        /// object's arrays are empty rather than null.
        /// </summary>
        private static readonly DataStatusType[] EmptyDataStatusType = Array.Empty<DataStatusType>();
        private static readonly double[] EmptyData = Array.Empty<double>();
        private static readonly long[] EmptyTime = Array.Empty<long>();

        [DataMember]
        public double[] Data { get; set; } = EmptyData;

        public int[] DataStatusVba
        {
            // Each status is cast to ushort before being widened to int. The setter narrows each
            // int to ushort first, keeping only its low 16 bits in an unchecked context.
            get => Array.ConvertAll(DataStatus, input => (int)(ushort)input);
            set => DataStatus = Array.ConvertAll(value, input => (DataStatusType)(ushort)input);
        }

        [DataMember]
        public DataStatusType[] DataStatus { get; set; } = EmptyDataStatusType;

        [DataMember]
        public long SampleCount { get; set; }

        public int SampleCountVba
        {
            // This is a narrowing cast from long to int. The setter widens the value back without
            // loss.
            get => (int)SampleCount;
            set => SampleCount = value;
        }

        [DataMember]
        public long[] Time { get; set; } = EmptyTime;

        public double[] TimeVba
        {
            // On write, each double is cast to long, which drops any fraction, so 12.9 stores 12.
            get => Array.ConvertAll(Time, input => (double)input);
            set => Time = Array.ConvertAll(value, input => (long)input);
        }

        /// <summary>
        /// Empty is one shared instance with public setters, so a change made through it is seen by
        /// every reader.
        /// </summary>
        public static readonly ParameterValues Empty = new();
    }
}
