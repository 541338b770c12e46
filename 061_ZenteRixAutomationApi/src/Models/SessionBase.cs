/*
 * Abstract data contract for a session's identity, key, name, path, version numbers, recording
 * date, time range and state. The Vba properties mirror the long start and end times as doubles
 * for COM callers and are not serialized.
 */
using System;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models
{
    [DataContract]
    public abstract class SessionBase : ModelBase
    {
        [DataMember]
        public SessionId Id { get; set; } = SessionId.Empty;

        [DataMember]
        public string SessionKey { get; set; } = string.Empty;

        [DataMember]
        public string Name { get; set; } = string.Empty;

        [DataMember]
        public string Path { get; set; } = string.Empty;

        [DataMember]
        public int SessionBuildNumber { get; set; }

        [DataMember]
        public int SessionMajorVersion { get; set; }

        [DataMember]
        public int SessionMinorVersion { get; set; }

        /// <summary>
        /// TimeOfRecording has no initializer, so it starts at DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime TimeOfRecording { get; set; }

        [DataMember]
        public string Version { get; set; } = string.Empty;

        [DataMember]
        public long EndTime { get; set; }

        public double EndTimeVba
        {
            get => EndTime;
            // Writing casts the double back to long, which drops the fraction, so 1500.7 stores
            // 1500. StartTimeVba below behaves the same way.
            set => EndTime = (long)value;
        }

        [DataMember]
        public long StartTime { get; set; }

        public double StartTimeVba
        {
            get => StartTime;
            set => StartTime = (long)value;
        }

        [DataMember]
        public SessionState State { get; set; }
    }
}
