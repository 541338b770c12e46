/*
 * Presents the file telemetry recorder in the UI, exposing its telemetry file path, a browse
 * command and a session-details sub-view-model. The constructor seeds the session details from the
 * recorder and relays detail edits, deletions and source changes back to the recorder. The
 * recorder's setting-changed event is attached and detached through the base class's subscribe and
 * unsubscribe hooks. Each setting change recalculates whether manual start and stop are enabled. A
 * path set here goes through the recorder, which pushes it to its adapter and raises the
 * setting-changed event this view model listens for.
 */
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using System;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.Properties;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.Recorders.FileTelemetry
{
    internal sealed class FileTelemetryRecorderViewModel : RecorderViewModelBase
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;

        private IFileTelemetryRecorder fileTelemetryRecorder;

        public FileTelemetryRecorderViewModel(IDialogProvider dialogProvider, ISignalBus signalBus, IRecorder recorder, IFileSystemProvider fileSystemProvider, ILogger logger, ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel, IDispatcherSchedulerProvider schedulerProvider) : base(signalBus, logger, recorder, sqlRaceConfigurationViewModel, schedulerProvider)
        {
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;

            this.BrowseFileCommand = new DelegateCommand(ExecuteBrowseFileCommand);

            // LiveDataSession is left out of the choices because this recorder reads from a file, not a
            // live feed.
            this.SessionDetailsViewModel = new SessionDetailsViewModel(FileTelemetryRecorder.GetCurrentSessionDetailsSource(), Enum.GetValues<SessionDetailsSource>().Where(x => x != SessionDetailsSource.LiveDataSession));
            // Current values are loaded only after the sub-view-model exists, so the editor opens
            // with the recorder's saved details.
            this.SessionDetailsViewModel.UpdateSessionDetails(FileTelemetryRecorder.GetSessionDetails());

            this.SessionDetailsViewModel.SessionDetailItemChanged += HandleSessionDetailItemChanged;
            this.SessionDetailsViewModel.SessionDetailDeleted += this.HandleSessionDetailItemDeleted;
            this.SessionDetailsViewModel.SessionDetailsSourceChanged += this.HandleSessionDetailsSourceChanged;
        }

        private void HandleSessionDetailsSourceChanged(object? sender, SessionDetailsSource e)
        {
            this.FileTelemetryRecorder.UpdateSessionDetailsSource(e);
        }

        private void HandleSessionDetailItemChanged(object? sender, SessionDetail e)
        {
            // Every detail the sub-view-model reports as modified is resent, not only the one in
            // e, so editing one item also pushes any earlier unsent edits.
            foreach (var modifiedSessionDetail in this.SessionDetailsViewModel.GetModifiedSessionDetails())
            {
                this.FileTelemetryRecorder.SetSessionDetail(modifiedSessionDetail.SessionDetailName, modifiedSessionDetail.SessionDetailValue);
            }
        }

        public ICommand BrowseFileCommand { get; private set; }

        public ISessionDetailsViewModel SessionDetailsViewModel { get; }

        private IFileTelemetryRecorder FileTelemetryRecorder
        {
            get
            {
                // The cast result is cached on first use. If Recorder is not an
                // IFileTelemetryRecorder, the cache stays null and the cast is retried on each
                // access.
                return this.fileTelemetryRecorder ??= this.Recorder as IFileTelemetryRecorder;
            }
        }

        public string TelemetryFilePath
        {
            get
            {
                return this.FileTelemetryRecorder.TelemetryFilePath;
            }
            set
            {
                // An identical value is skipped, so the recorder raises no setting change and no
                // PropertyChanged fires.
                if (this.FileTelemetryRecorder.TelemetryFilePath != value)
                {
                    this.FileTelemetryRecorder.TelemetryFilePath = value;
                    this.OnPropertyChanged(nameof(this.TelemetryFilePath));
                }
            }
        }

        /// <summary>
        /// A refresh only re-announces the recorder state; no other details are reloaded here.
        /// </summary>
        protected override void RefreshRecorderDetails()
        {
            this.NotifyRecorderStateChanged();
        }

        protected override void SubscribeToRecorderEvents()
        {
            this.FileTelemetryRecorder.RecorderSettingChanged += this.HandleRecorderSettingChanged;
        }

        private void HandleRecorderSettingChanged(object sender, ZenteRix.Api.ValueChangedEventArgs<string> e)
        {
            // A path change can change whether recording may start or stop, so both commands are
            // re-evaluated.
            this.UpdateManualStartRecordEnabled();
            this.UpdateManualStopRecordEnabled();
        }

        protected override void UnsubscribeFromRecorderEvents()
        {
            this.FileTelemetryRecorder.RecorderSettingChanged -= this.HandleRecorderSettingChanged;
            
            this.SessionDetailsViewModel.SessionDetailItemChanged -= this.HandleSessionDetailItemChanged;
            this.SessionDetailsViewModel.SessionDetailDeleted -= this.HandleSessionDetailItemDeleted;
        }

        private void HandleSessionDetailItemDeleted(object? sender, SessionDetail e)
        {
            // Deletion is passed on by detail name only.
            this.FileTelemetryRecorder.DeleteSessionDetail(e.SessionDetailName);
        }

        private void ExecuteBrowseFileCommand()
        {
            var filter = Resources.TelemetryTimestampFilesFilter;
            // The dialog opens in the directory of the current path, taken from the file system
            // provider.
            var selectedPath = this.dialogProvider.ShowOpenFileDialog(filter, fileSystemProvider.GetDirectoryName(this.TelemetryFilePath));
            // A null or empty result leaves the path unchanged.
            if (!string.IsNullOrEmpty(selectedPath))
            {
                this.TelemetryFilePath = selectedPath;
                this.OnPropertyChanged(nameof(this.ExecuteBrowseFileCommand));
            }
        }
    }
}
