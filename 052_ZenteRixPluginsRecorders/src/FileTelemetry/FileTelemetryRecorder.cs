/*
 * Configures a file-telemetry recorder. It keeps the telemetry file path and session details on an
 * adapter that wraps the library's file recorder, and saves and restores them as a string
 * dictionary. GetSettings writes the keys that SetSettings reads back, and SetSettings applies
 * each key only when it is present, after the base settings. Validation is delegated to the
 * adapter. State changes raised by the recorder are mirrored into RecorderState and announced with
 * both the old and new state.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.SessionDetails;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Recorders.FileTelemetry
{
    internal sealed class FileTelemetryRecorder : A9RecorderBase, IFileTelemetryRecorder
    {
        internal static readonly System.Guid UniqueId = new System.Guid("{6E392694-F1F9-4AFB-A52E-D17284347480}");

        /// <summary>
        /// The key is shared by GetSettings and SetSettings so that a saved value is read back
        /// under the same name.
        /// </summary>
        private const string DeleteSessionOnCloseKey = "DeleteSessionOnClose";

        /// <summary>
        /// Starts as an empty string, so the getter returns empty rather than null before any path
        /// is set.
        /// </summary>
        private string telemetryFilePath = string.Empty;

        public FileTelemetryRecorder(ILogger logger, IRecorderBaseDependencies recorderBaseDependencies, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IDialogProvider dialogProvider, ILegacyConfigurationService legacyConfigurationService, IFileSystemProvider fileSystemProvider) : base(logger, recorderBaseDependencies, dispatcherSchedulerProvider, dialogProvider, legacyConfigurationService)
        {
            FileTelemetryRecorderAdapter recorderAdapter = new FileTelemetryRecorderAdapter(SELNEVO.ATLAS.Recording.Recorders.CreateFileTelemetryRecorder(), fileSystemProvider);
            this.SetRecorder(recorderAdapter);
        }

        /// <summary>
        /// The `as` cast yields null if the registered adapter is of another type; the constructor
        /// always registers a FileTelemetryRecorderAdapter.
        /// </summary>
        private FileTelemetryRecorderAdapter FileTelemetryRecorderAdapter
        {
            get
            {
                return this.RecorderAdapter as FileTelemetryRecorderAdapter;
            }
        }

        public string TelemetryFilePath
        {
            get
            {
                return this.telemetryFilePath;
            }
            set
            {
                // The path is stored, pushed to the adapter, and only then announced, so listeners
                // reading the setting see the adapter already updated. The setter runs fully even
                // when the value is unchanged.
                this.telemetryFilePath = value;
                this.FileTelemetryRecorderAdapter.SetTelemFilePath(this.telemetryFilePath);
                this.NotifyRecorderSettingChanged(nameof(this.TelemetryFilePath));
            }
        }

        public override IDictionary<string, string> GetSettings()
        {
            // Booleans are written with ToString as "True" or "False" and are parsed back with
            // bool.Parse or TryParse in SetSettings. Session details are flattened into one string
            // by the helper.
            return new Dictionary<string, string>
            {
                { nameof(TelemetryFilePath), this.TelemetryFilePath },
                { "SessionDetails", SessionDetails.SessionDetailHelper.GetSessionDetailSettingString(this.FileTelemetryRecorderAdapter.GetSessionDetails()) },
                { "SessionDetailsSource", this.FileTelemetryRecorderAdapter.GetCurrentSessionDetailsSource().ToString() },
                { DeleteSessionOnCloseKey, this.DeleteRecordedSessionOnClose.ToString() },
                { nameof(this.AutoExportSessionsEnabled), this.AutoExportSessionsEnabled.ToString() }
            };
        }

        public override void SetSettings(IDictionary<string, string> recorderSettings)
        {
            // Base settings are applied first, so keys handled here override anything the base set
            // for the same property.
            base.SetSettings(recorderSettings);

            if (recorderSettings.ContainsKey(nameof(this.TelemetryFilePath)))
            {
                this.TelemetryFilePath = recorderSettings[nameof(this.TelemetryFilePath)];
            }

            if (recorderSettings.ContainsKey(nameof(RecorderColor)))
            {
                this.RecorderColor = new AtlasColor(recorderSettings[nameof(RecorderColor)]);
            }

            if (recorderSettings.ContainsKey("SessionDetailsSource"))
            {
                string source = recorderSettings["SessionDetailsSource"];
                // Enum.Parse throws if the stored text is not a SessionDetailsSource name, which
                // stops the remaining keys from being applied.
                this.FileTelemetryRecorderAdapter.UpdateSessionDetailsSource((Common.SessionDetails.SessionDetailsSource)System.Enum.Parse(typeof(Common.SessionDetails.SessionDetailsSource), source));
            }

            // This runs after the source update above, so a ManualEntry source saved in the same
            // dictionary lets the saved detail values load. For any other source the saved details
            // are ignored.
            if (this.FileTelemetryRecorderAdapter.GetCurrentSessionDetailsSource() == Common.SessionDetails.SessionDetailsSource.ManualEntry && recorderSettings.ContainsKey("SessionDetails"))
            {
                var sessionDetails = SessionDetails.SessionDetailHelper.GetSessionDetailsFromString(recorderSettings["SessionDetails"]);
                foreach (var sessionDetail in sessionDetails)
                {
                    this.FileTelemetryRecorderAdapter.SetSessionDetail(sessionDetail.DetailName, sessionDetail.DetailValue);
                }
            }

            if (recorderSettings.ContainsKey(nameof(PromoteToPrimary)))
            {
                // bool.Parse throws on text other than true or false.
                this.PromoteToPrimary = bool.Parse(recorderSettings[nameof(PromoteToPrimary)]);
            }

            // TryParse is used here, so an unreadable value leaves the current
            // DeleteRecordedSessionOnClose setting in place instead of throwing.
            if (recorderSettings.ContainsKey(DeleteSessionOnCloseKey) && bool.TryParse(recorderSettings[DeleteSessionOnCloseKey], out var deleteRecordedSessionOnClose))
            {
                this.DeleteRecordedSessionOnClose = deleteRecordedSessionOnClose;
            }
        }

        public override bool ValidateConfiguration()
        {
            return this.FileTelemetryRecorderAdapter.ValidateConfiguration();
        }

        protected override void OnRecorderStateChanged(object sender, RecordStateChangeEventArgs eventArgs)
        {
            base.OnRecorderStateChanged(sender, eventArgs);

            // The previous state is captured before it is overwritten, so the notification carries
            // both values.
            var previousState = this.RecorderState;
            this.RecorderState = eventArgs.State;
            this.NotifyRecorderStateChanged(previousState, this.RecorderState);
        }
    }
}
