/*
 * COM-visible data contract pairing a parameter identifier and units with its waveform values as
 * Value objects. Unlike the other models here, it does not derive from ModelBase.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IWaveformDisplayParameter))]
    [Guid("384A1EA6-E599-4F3C-BC62-C057CDE1FF86")]
    [ProgId("ATLAS10.Models.WaveformDisplayParameter")]
    [DataContract]
    public sealed class WaveformDisplayParameter : IWaveformDisplayParameter
    {
        /// <summary>
        /// Shared instance built by the parameterless constructor, so its strings are empty and
        /// Values holds nothing.
        /// </summary>
        public static readonly WaveformDisplayParameter Empty = new WaveformDisplayParameter();

        [DataMember]
        public string Identifier { get; set; } = string.Empty;

        [DataMember]
        public string Units { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty array, just as the strings start empty, so a new instance has no null
        /// members.
        /// </summary>
        [DataMember]
        public Value[] Values { get; set; } = Array.Empty<Value>();
    }
}
