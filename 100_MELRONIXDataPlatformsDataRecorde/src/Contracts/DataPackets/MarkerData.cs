/*
 * Carries a labelled marker at a timestamp, with an end time that defaults to null, plus type,
 * description, source and a signed value.
 */
using System;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class MarkerData
    {
        public readonly ulong Timestamp;
        public readonly ulong? EndTime;
        public readonly string Label;
        public readonly string Type;
        public readonly string Description;
        public readonly string Source;
        /// <summary>
        /// Signed 64-bit, unlike the unsigned timestamps.
        /// </summary>
        public readonly long Value;

        public MarkerData(ulong timestamp, string label, string type, string description,
            string source, long value, ulong? endTime = null)
        {
            Timestamp = timestamp;
            EndTime = endTime;
            Label = label;
            Type = type;
            Description = description;
            Source = source;
            Value = value;
        }
    }
}
