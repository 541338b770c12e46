using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// A named span or instant within a session, such as a lap. Times may be given as tick values
    /// (StartTime/EndTime) or as timestamps. The timestamp getters fall back to the tick values.
    /// </summary>
    public class SessionMarker
    {
        /// <summary>
        /// Epoch used to turn StartTime/EndTime into timestamps. It has zero offset, so the derived
        /// values are UTC.
        /// </summary>
        private static readonly DateTimeOffset UnixTime = DateTimeOffset.FromUnixTimeMilliseconds(0);

        /// <summary>
        /// Backing fields hold only explicitly set timestamps. Null means "derive from the tick
        /// value", so setting null reverts to the derived value rather than clearing it.
        /// </summary>
        private DateTimeOffset? startTimestamp;
        private DateTimeOffset? endTimestamp;

        /// <summary>
        /// Keys for Session.Markers, which groups markers by category.
        /// </summary>
        public static class Categories
        {
            /// <summary>
            /// For lap markers, this listed in the list of session markers. This is used to indicate lap stats that can be queried.
            /// </summary>
            public const string Laps = "Laps";
        }

        /// <summary>
        /// Values for Type. The strings contain spaces and are compared exactly.
        /// </summary>
        public static class Types
        {
            /// <summary>
            /// A lap trigger marker.
            /// </summary>
            public const string LapTrigger = "Lap Trigger";
        }

        /// <summary>
        /// Keys for Details. LapNumber counts from 1.
        /// </summary>
        public static class DetailKeys
        {
            /// <summary>
            /// For lap triggers, gets or sets the sequential lap number (starting from 1).
            /// </summary>
            public const string LapNumber = "Lap Number";

            /// <summary>
            /// For lap triggers, gets the trigger source (as represented by a value in the TriggerSourceType enumeration).
            /// </summary>
            public const string LapTriggerSource = "Lap Trigger Source";
        }

        public SessionMarker()
        {
        }

        /// <summary>
        /// Only the tick-based times are set here. StartTimestamp/EndTimestamp then derive from
        /// them unless assigned later.
        /// </summary>
        public SessionMarker( string id, string type, string label, long? startTime, long? endTime )
        {
            Id = id;
            Type = type;
            Label = label;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Gets or sets a unique ID for this marker.
        /// </summary>
        [JsonRequired]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the marker type.
        /// </summary>
        [JsonRequired]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the marker label.
        /// </summary>
        [JsonRequired]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the marker description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// For newer APIs, gets or sets the marker start timestamp.
        /// </summary>
        /// <remarks>
        /// For marker start/end times and older APIs, use the StartTime and EndTime properties.
        /// </remarks>
        public DateTimeOffset? StartTimestamp
        {
            get
            {
                // An explicitly assigned timestamp always takes precedence over StartTime.
                if (this.startTimestamp.HasValue)
                    return this.startTimestamp;
                // StartTime divided by 100 is added as ticks. For example, StartTime
                // 1,000,000,000,000 gives 10,000,000,000 ticks, which is 1,000 s after the epoch.
                // Integer division drops the remainder.
                if (StartTime.HasValue)
                    return UnixTime.AddTicks(StartTime.Value / 100);
                // Null only when neither a timestamp nor StartTime is set.
                return null;
            }
            set => this.startTimestamp = value;
        }

        /// <summary>
        /// For newer APIs, gets or sets the marker end timestamp.
        /// </summary>
        /// <remarks>
        /// For marker start/end times and older APIs, use the StartTime and EndTime properties.
        /// </remarks>
        public DateTimeOffset? EndTimestamp
        {
            get
            {
                // Mirrors StartTimestamp: an assigned value wins over EndTime.
                if (this.endTimestamp.HasValue)
                    return this.endTimestamp;
                // Same conversion as the start: EndTime / 100 ticks after the epoch, truncated.
                if (EndTime.HasValue)
                    return UnixTime.AddTicks(EndTime.Value / 100);
                return null;
            }
            set => this.endTimestamp = value;
        }

        /// <summary>
        /// Gets or sets the marker start time.
        /// </summary>
        /// <remarks>
        /// This is the data timestamp of the start of the marker, normalized into DateTime.Ticks.
        /// </remarks>
        public long? StartTime { get; set; }

        /// <summary>
        /// Gets or sets the marker end time.
        /// </summary>
        /// <remarks>
        /// This is the data timestamp of the end of the marker, normalized into DateTime.Ticks.
        /// </remarks>
        public long? EndTime { get; set; }

        /// <summary>
        /// Gets or sets marker-specific data.
        /// </summary>
        public Dictionary<string, object> Details { get; set; }
    }
}
