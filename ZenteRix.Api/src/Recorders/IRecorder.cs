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
        /// Keeps the recorder at the level too.
        /// </summary>
        void AddPersistenceLevel(PersistenceLevel persistenceLevel);

        /// <summary>
        /// No longer keeps the recorder at the level.
        /// </summary>
        void RemovePersistenceLevel(PersistenceLevel persistenceLevel);

        void Initialise();

        /// <summary>
        /// A setting of the recorder changed (the new value is the setting's name).
        /// </summary>
        event EventHandler<ValueChangedEventArgs<string>> RecorderSettingChanged;

        /// <summary>
        /// The data source state of the recorder changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<DataSourceState>> RecorderStatusChanged;

        /// <summary>
        /// Gives the recorder's SQL Race connection (engine and data source) to what records.
        /// </summary>
        void SetSQLRaceConnectionString();

        RecorderState RecorderState { get; }

        string SessionIdentifierText { get; set; }

        /// <summary>
        /// The key of the session the recorder records into.
        /// </summary>
        SELNEVO.Core.SessionKey SessionKey { get; }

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
