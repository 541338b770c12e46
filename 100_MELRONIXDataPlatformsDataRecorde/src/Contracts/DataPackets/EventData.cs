/*
 * Carries one event occurrence: a timestamp and raw values, keyed by an event identifier, a data
 * format id, or both.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class EventData
    {
        public readonly string EventIdentifier;
        public readonly ulong? DataFormatId;
        /// <summary>
        /// Stored as passed, separately from DataFormatId; the constructor does not derive one from
        /// the other.
        /// </summary>
        public readonly bool HasDataFormatId;
        public readonly ulong Timestamp;
        public readonly IReadOnlyList<double> RawValues;

        public EventData(ulong timestamp,
            IReadOnlyList<double> rawValues, bool hasDataFormatId, string eventIdentifier = null, ulong? dataFormatId = null)
        {
            EventIdentifier = eventIdentifier;
            Timestamp = timestamp;
            RawValues = rawValues;
            HasDataFormatId = hasDataFormatId;
            DataFormatId = dataFormatId;
        }
    }
}
