/*
 * Binds a USB logger recorder to its view: the folder, session identifier and append-file-name
 * properties read and write straight through to the recorder, while the recorder's log bin files
 * are copied into an observable dictionary keyed by file name. The constructor builds the
 * session-detail editor and then subscribes to its events and to the recorder's progress event.
 * The handlers push detail edits back to the recorder, feed progress into the listed files, and
 * keep a three-state select-all flag in step with item selection.
 */
using ZenteRix.Api;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.USBLoggerRecorder.Recorder
{
    internal sealed class UsbLoggerRecorderViewModel : RecorderViewModelBase
    {
        private readonly IDialogProvider dialogProvider;
        
        #region Bindable Properties

        public SessionDetailsViewModel SessionDetailsViewModel { get; }
        
        public ICommand BrowseButtonCommand { get; }

        public ICommand RefreshButtonCommand { get; }

        /// <summary>
        /// Reads from and writes to the recorder; after a real change, manual start and stop
        /// availability is recomputed against the new folder.
        /// </summary>
        public string? UsbLoggerBinFolderPaths
        {
            get => UsbLoggerRecorder.UsbLoggerBinFolderPaths;
            set
            {
                if (UsbLoggerBinFolderPaths == value) return;
                UsbLoggerRecorder.UsbLoggerBinFolderPaths = value;
                OnPropertyChanged(nameof(UsbLoggerBinFolderPaths));

                UpdateManualStartRecordEnabled();
                UpdateManualStopRecordEnabled();
            }

        }

        public string? SessionIdentifier
        {
            get => UsbLoggerRecorder.SessionIdentifierText;
            set
            {
                if (SessionIdentifier == value) return;
                UsbLoggerRecorder.SessionIdentifierText = value;
                
                OnPropertyChanged(nameof(SessionIdentifier));
            }
        }
        public bool AppendUsbLogBinFileName
        {
            get => UsbLoggerRecorder.AppendUsbLogFileNameToSession;
            set
            {
                if (AppendUsbLogBinFileName == value) return;
                UsbLoggerRecorder.AppendUsbLogFileNameToSession = value;
                OnPropertyChanged(nameof(AppendUsbLogBinFileName));
            }
        }

        /// <summary>
        /// True or false pushes that value onto every listed file, while null marks a mixed
        /// selection and leaves items alone. The field is set before the loop, so any IsSelected
        /// notifications can make OnUsbLogBinFilePropertyChanged reset it mid-loop. For example,
        /// selecting all of three unselected files passes through null after the first and settles
        /// on true after the third.
        /// </summary>
        public bool? IsAllSelected
        {
            get => isAllSelected;
            set
            {
                if (isAllSelected == value)
                    return;
                isAllSelected = value;
                if (value is not null)
                {
                    foreach (var item in UsbLogBinFiles.Values)
                    {
                        item.IsSelected = (bool)value;
                    }
                }
                OnPropertyChanged(nameof(IsAllSelected));
            }
        }
        public ICollectionView BinFilesView { get; }
        /// <summary>
        /// Holds the files from the last refresh, keyed by FileName; BinFilesView is the default
        /// collection view over it.
        /// </summary>
        public ObservableDictionary<string, UsbLogBinFileInfo> UsbLogBinFiles { get; }
        #endregion
        #region Overrides of RecorderViewModelBase
        /// <summary>
        /// Because of the null-forgiving cast, a recorder that is not an IUsbLoggerRecorder fails
        /// with a NullReferenceException at first member access, not here.
        /// </summary>
        private IUsbLoggerRecorder UsbLoggerRecorder => (Recorder as IUsbLoggerRecorder)!;
        private bool? isAllSelected;

        public override bool CanRecorderBeLoadedAsSession => false;

        protected override void RefreshRecorderDetails()
        {
            NotifyRecorderStateChanged();
        }

        /// <summary>
        /// The recorder event is attached first; the null check then skips the session-detail
        /// events while SessionDetailsViewModel is still unset.
        /// </summary>
        protected override void SubscribeToRecorderEvents()
        {
            UsbLoggerRecorder.BinFileProcessingProgressUpdated += OnUsbLogBinFileProgressUpdated;

            if(SessionDetailsViewModel is null)
                return;

            SessionDetailsViewModel.SessionDetailDeleted += SessionDetailsViewModel_SessionDetailDeleted;
            SessionDetailsViewModel.SessionDetailItemChanged += SessionDetailsViewModel_SessionDetailItemChanged;
            SessionDetailsViewModel.SessionDetailsSourceChanged += SessionDetailsViewModel_SessionDetailsSourceChanged;
        }

        protected override void UnsubscribeFromRecorderEvents()
        {
            // Per-file handlers are detached first, so listed files stop driving IsAllSelected and
            // start/stop availability.
            UnsubscribeFromUsbLofBinFilePropertyChangedEvents();

            UsbLoggerRecorder.BinFileProcessingProgressUpdated -= OnUsbLogBinFileProgressUpdated;

            if (SessionDetailsViewModel is null)
                return;

            SessionDetailsViewModel.SessionDetailDeleted -= SessionDetailsViewModel_SessionDetailDeleted;
            SessionDetailsViewModel.SessionDetailItemChanged -= SessionDetailsViewModel_SessionDetailItemChanged;
            SessionDetailsViewModel.SessionDetailsSourceChanged -= SessionDetailsViewModel_SessionDetailsSourceChanged;
        }
        #endregion
        public UsbLoggerRecorderViewModel(ISignalBus signalBus,
            ILogger logger,
            IRecorder recorder,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDispatcherSchedulerProvider schedulerProvider,
            IDialogProvider dialogProvider) : base(signalBus, logger, recorder, sqlRaceConfigurationViewModel, schedulerProvider)
        {
            // Only the Recorder source is offered, and the editor starts from the recorder's
            // current details, which relies on the recorder set by the base constructor.
            SessionDetailsViewModel = new SessionDetailsViewModel(UsbLoggerRecorder.SessionDetailsSource, Enum.GetValues<SessionDetailsSource>()
               .Where(x => x == SessionDetailsSource.Recorder));
            SessionDetailsViewModel.UpdateSessionDetails(UsbLoggerRecorder.SessionDetails);
            this.dialogProvider = dialogProvider;

            BrowseButtonCommand = new DelegateCommand(() => BrowseFileSystem());
            RefreshButtonCommand = new DelegateCommand(() => RefreshUsbLogBinFilesList());


            UsbLogBinFiles = new ObservableDictionary<string, UsbLogBinFileInfo>();
            // WPF shares this default view with every binding to UsbLogBinFiles.
            BinFilesView = CollectionViewSource.GetDefaultView(UsbLogBinFiles);

            isAllSelected = false;

            // Runs last, once SessionDetailsViewModel exists, so the session-detail handlers get
            // attached.
            SubscribeToRecorderEvents();
        }

        private void SessionDetailsViewModel_SessionDetailsSourceChanged(object? sender, SessionDetailsSource e)
        {
            UsbLoggerRecorder.SessionDetailsSource = e;
        }

        /// <summary>
        /// Ignores the event argument and reconciles every modified detail with the recorder by
        /// name. For example, if the recorder holds Driver and Driver and Track were edited, Driver
        /// goes through ReplaceOrAddItem and Track is appended.
        /// </summary>
        private void SessionDetailsViewModel_SessionDetailItemChanged(object? sender, SessionDetail e)
        {
            foreach (var modifiedSessionDetail in SessionDetailsViewModel.GetModifiedSessionDetails())
            {
                var existingSessionDetail = UsbLoggerRecorder.SessionDetails
                    .FirstOrDefault(x => x.SessionDetailName == modifiedSessionDetail.SessionDetailName);

                if (existingSessionDetail is null)
                {
                    UsbLoggerRecorder.SessionDetails.Add(modifiedSessionDetail);
                    continue;
                }
                UsbLoggerRecorder.SessionDetails.ReplaceOrAddItem(existingSessionDetail, modifiedSessionDetail);
            }
        }

        /// <summary>
        /// Only the first detail with a matching name is removed.
        /// </summary>
        private void SessionDetailsViewModel_SessionDetailDeleted(object? sender, SessionDetail e)
        {
            // If no detail has that name, FindIndex returns -1 and nothing is removed.
            var index = UsbLoggerRecorder.SessionDetails.FindIndex(x => x.SessionDetailName == e.SessionDetailName);
            if (index >= 0)
                UsbLoggerRecorder.SessionDetails.RemoveAt(index);
        }

        /// <summary>
        /// The folder is assigned through the property, so the recorder and start/stop availability
        /// are updated before the file list is reloaded from it.
        /// </summary>
        private void BrowseFileSystem()
        {

            // A null or empty result means the dialog was cancelled, so the current folders stay
            // as they were.
            var usbLoggerBinFolderPaths =dialogProvider.ShowFolderBrowserDialog(null, null, null, true);
            if (string.IsNullOrEmpty(usbLoggerBinFolderPaths))
                return;
            UsbLoggerBinFolderPaths = usbLoggerBinFolderPaths;
            RefreshUsbLogBinFilesList();
            OnPropertyChanged(nameof(BrowseFileSystem));
        }

        /// <summary>
        /// Old items are unsubscribed before IsAllSelected = false deselects them (when the flag
        /// was not already false), so that pass does not re-enter the selection handler. The
        /// dictionary is cleared only afterwards.
        /// </summary>
        private void RefreshUsbLogBinFilesList()
        {
            Refreshing = true;
            UnsubscribeFromUsbLofBinFilePropertyChangedEvents();
            IsAllSelected = false;
            UsbLogBinFiles.Clear();
            UsbLoggerRecorder.RefreshUsbLogBinFilesList();
            foreach (var item in UsbLoggerRecorder.UsbLogBinFileInfos)
            {
                item.PropertyChanged += OnUsbLogBinFilePropertyChanged;
                // Each item is subscribed before it is added; a repeated file name overwrites the
                // earlier entry.
                UsbLogBinFiles[item.FileName] = item;
            }
            Refreshing = false;

        }

        /// <summary>
        /// Progress for a file name that is not in the current list is dropped; the bar becomes
        /// visible on the first update for a listed file.
        /// </summary>
        private void OnUsbLogBinFileProgressUpdated(object? sender, UsbLogBinFileProcessingProgressEventArgs e)
        {
            if(!UsbLogBinFiles.TryGetValue(e.FileName, out var target)) return; 
            target.ProgressPercentage = e.ProgressPercentage;
            if(!target.IsProgressVisible)
                target.IsProgressVisible = true;

        }

        /// <summary>
        /// Only IsSelected changes count. With no listed files both checks are true and the first
        /// branch gives true; with two of three files selected, the result is null.
        /// </summary>
        private void OnUsbLogBinFilePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(UsbLogBinFileInfo.IsSelected))
                return;
            var areAllSelected = UsbLogBinFiles.All(x => x.Value.IsSelected);
            var areNoneSelected = UsbLogBinFiles.All(x => !x.Value.IsSelected);

            if (areAllSelected)
                IsAllSelected = true;
            else if (areNoneSelected)
                IsAllSelected = false;
            else
                IsAllSelected = null;
            // A selection change also recomputes manual start and stop availability.
            UpdateManualStartRecordEnabled();
            UpdateManualStopRecordEnabled();
        }

        /// <summary>
        /// Detaches the handler only from items still in the dictionary, so this must run before
        /// the dictionary is cleared.
        /// </summary>
        private void UnsubscribeFromUsbLofBinFilePropertyChangedEvents() 
        {
            foreach (var item in UsbLogBinFiles.Values)
            {
                item.PropertyChanged -= OnUsbLogBinFilePropertyChanged;
            }
        }
    }
}
