using System;
using ZenteRix.Api.Core;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder of live data into sessions.
    /// </summary>
    public interface IRecorder
    {
        Guid InstanceIdentifier { get; }

        string RegistrationId { get; }

        string Name { get; }

        int Index { get; }

        string DataSource { get; }

        string DbEngine { get; }

        AtlasColor RecorderColor { get; }

        PersistenceLevel PersistenceLevel { get; }

        /// <summary>
        /// Whether the recorder is kept at the level (its persistence level holds the level's bit).
        /// </summary>
        bool HasPersistenceLevel(PersistenceLevel persistenceLevel);

        /// <summary>
        /// A setting of the recorder changed (the new value is the setting's name).
        /// </summary>
        event EventHandler<ValueChangedEventArgs<string>> RecorderSettingChanged;

        RecorderState RecorderState { get; }

        string SessionIdentifierText { get; set; }

        bool Enabled { get; }

        bool IsInitialised { get; }

        bool IsIdle { get; }

        bool IsRecording { get; }

        bool AutoRecordAvailable { get; }

        bool AutoRecordEnabled { get; set; }

        bool ManualRecordAvailable { get; }

        bool AutoExportSessionsEnabled { get; }

        bool DeleteRecordedSessionOnClose { get; }

        bool PromoteToPrimary { get; }

        void StartRecording();

        void StopRecording();
    }
}
