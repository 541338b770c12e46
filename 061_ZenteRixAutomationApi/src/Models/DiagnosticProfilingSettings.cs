using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="DiagnosticProfilingSettings" /> class expresses settings used for either Application and Language Interface diagnostic profiling.
    /// </summary>
    [DataContract]
    public class DiagnosticProfilingSettings : ModelBase
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly DiagnosticProfilingSettings Empty = new DiagnosticProfilingSettings();

        /// <summary>
        /// Gets or sets the <see cref="DiagnosticProfilingSettings" /> snapshot path.
        /// </summary>
        [DataMember]
        public string SnapshotPath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <see cref="DiagnosticProfilingSettings" /> state.
        /// </summary>
        [DataMember]
        public DiagnosticProfilingState State { get; set; }
    }
}
