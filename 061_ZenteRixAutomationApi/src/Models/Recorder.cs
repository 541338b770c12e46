/*
 * Snapshot of a recorder's configuration and runtime status, serialized as a data contract and
 * exposed to COM through IRecorder. It holds feature flags, identity fields, storage settings and
 * state flags side by side. No property derives from another, so related values such as
 * IsRecording and RecorderState are each set separately by whoever fills the object.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IRecorder))]
    [DataContract]
    [Guid("89E12A2F-A05D-4CC9-B83A-7756E670D131")]
    [ProgId("ATLAS10.Models.Recorder")]
    public sealed class Recorder : ModelBase, IRecorder
    {
        [DataMember]
        public bool AutoExportSessionsEnabled { get; set; }

        [DataMember]
        public bool AutoRecordAvailable { get; set; }

        [DataMember]
        public bool AutoRecordEnabled { get; set; }

        [DataMember]
        public bool DeleteRecordedSessionOnClose { get; set; }

        [DataMember]
        public string DataSource { get; set; } = string.Empty;

        [DataMember]
        public string DbEngine { get; set; } = string.Empty;

        [DataMember]
        public bool Enabled { get; set; }

        /// <summary>
        /// Id starts as ObjectId.Empty rather than null. Index is a separate int that starts at 0.
        /// </summary>
        [DataMember]
        public ObjectId Id { get; set; } = ObjectId.Empty;

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public bool IsIdle { get; set; }

        [DataMember]
        public bool IsInitialised { get; set; }

        [DataMember]
        public bool IsRecording { get; set; }

        [DataMember]
        public bool ManualRecordAvailable { get; set; }

        [DataMember]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// PersistenceLevel and RecorderState have no initializer, so they start at their enum's
        /// zero value.
        /// </summary>
        [DataMember]
        public PersistenceLevel PersistenceLevel { get; set; }

        /// <summary>
        /// RecorderColor defaults to Color.Empty, in the same way that Id defaults to
        /// ObjectId.Empty.
        /// </summary>
        [DataMember]
        public Color RecorderColor { get; set; } = Color.Empty;

        [DataMember]
        public string RegistrationId { get; set; } = string.Empty;

        [DataMember]
        public bool PromoteToPrimary { get; set; }

        [DataMember]
        public RecorderState RecorderState { get; set; }

        [DataMember]
        public string SessionIdentifierText { get; set; } = string.Empty;

        /// <summary>
        /// Empty is one shared default instance with public setters.
        /// </summary>
        public static readonly Recorder Empty = new();
    }
}
