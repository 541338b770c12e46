using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Events
{
    /// <summary>
    /// An event of a session as the event displays show it.
    /// </summary>
    public sealed class SessionEventItem
    {
        public SessionEventItem(string displayId, int definitionKey, long timeStamp, string displayText, string displayGroup,
            EventPriority priority, string status)
        {
            DisplayId = displayId;
            DefinitionKey = definitionKey;
            TimeStamp = timeStamp;
            DisplayText = displayText;
            DisplayGroup = displayGroup;
            Priority = priority;
            Status = status;
        }

        public string DisplayId { get; }

        /// <summary>
        /// The date the session's times count from.
        /// </summary>
        public DateTime SessionEpoch { get; set; }

        /// <summary>
        /// The time (ns) made unique among the session's events (events at one time are spread by a nanosecond each).
        /// </summary>
        public long UniqueTimestamp { get; set; }

        public int DefinitionKey { get; }

        /// <summary>
        /// The session time of the event, in nanoseconds.
        /// </summary>
        public long TimeStamp { get; }

        public string DisplayText { get; }

        public string DisplayGroup { get; }

        public EventPriority Priority { get; }

        public string Status { get; }

        /// <summary>
        /// The event's raw data, formatted.
        /// </summary>
        public IEnumerable<string> Data { get; set; }
    }
}
