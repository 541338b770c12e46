/*
 * Tracing configuration made up of a category array, global tracing and resource-monitoring flags,
 * two millisecond intervals and an output path.
 */
using System;
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Models
{
    [DataContract]
    public class TracerSettings : ModelBase
    {
        /// <summary>
        /// One shared zero-length array is the default for every instance, so Categories starts
        /// empty rather than null.
        /// </summary>
        private static readonly TracerCategory[] EmptyCategories = Array.Empty<TracerCategory>();

        [DataMember]
        public TracerCategory[] Categories { get; set; } = EmptyCategories;

        [DataMember]
        public bool IsResourceUsageMonitoringEnabled { get; set; }

        [DataMember]
        public bool IsTracingEnabled { get; set; }

        /// <summary>
        /// Both interval fields have no initializer and start at 0.
        /// </summary>
        [DataMember]
        public int ResourceUsageSampleRateInMs { get; set; }

        [DataMember]
        public int ResourceUsageSummaryIntervalInMs { get; set; }

        [DataMember]
        public string TracingPath { get; set; } = string.Empty;

        public static readonly TracerSettings Empty = new();
    }
}
