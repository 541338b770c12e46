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

        RecorderState RecorderState { get; }

        string SessionIdentifierText { get; }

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
