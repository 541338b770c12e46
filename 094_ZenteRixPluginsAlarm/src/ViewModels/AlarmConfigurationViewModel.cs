/*
 * Shows the alarm plugin's settings on a configuration page by passing each property through to an
 * alarm configuration service, which holds the actual values. Writes from the view go through
 * setters that skip unchanged values, store the new value in the service and then raise
 * PropertyChanged. Changes made on the service side arrive through its four changed events, and
 * the handlers turn them into the same notifications. Two commands open a file dialog or a folder
 * dialog and send the chosen path back through the matching setter. The constructor sets up the
 * commands and event handlers before the base initialisation runs, and disposal removes the
 * handlers again.
 */
using System;
using System.Windows.Input;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.ViewModels
{
    internal sealed class AlarmConfigurationViewModel : ConfigurationViewModelBase
    {
        /// <summary>
        /// Source and store of every setting shown here; the view model keeps no copy, so each
        /// getter reads the service's current value.
        /// </summary>
        private readonly IAlarmConfigurationService alarmConfigurationService;
        private readonly IAtlasEnvironmentInfoProvider environmentInfoProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;

        /// <summary>
        /// The dependencies are stored first because InitialiseCommands, SubscribeToEvents and the
        /// base Initialise all run afterwards and may use them; commands and handlers are therefore
        /// in place before any work the base initialisation triggers.
        /// </summary>
        public AlarmConfigurationViewModel(
                IDialogProvider dialogProvider,
                IAlarmConfigurationService alarmConfigurationService,
                 IAtlasEnvironmentInfoProvider environmentInfoProvider,
                 IFileSystemProvider fileSystemProvider,
                 IConfigurationService configurationService)
                : base(configurationService)
        {
            this.dialogProvider = dialogProvider;
            this.alarmConfigurationService = alarmConfigurationService;
            this.environmentInfoProvider = environmentInfoProvider;
            this.fileSystemProvider = fileSystemProvider;

            this.InitialiseCommands();
            this.SubscribeToEvents();
            this.Initialise();
        }

        public string AlarmFileLocation
        {
            get { return alarmConfigurationService.AlarmFileLocation; }
            set
            {
                // Equal values return early, so rebinding the same path causes neither a service
                // write nor a change notification.
                if (alarmConfigurationService.AlarmFileLocation == value)
                {
                    return;
                }

                // A non-blank path must end with a dot plus the alarm file extension, compared
                // ordinally and therefore case-sensitively; a path whose extension differs only in
                // letter case is dropped without any notice, while null, empty or whitespace
                // values pass and clear the setting.
                if (!string.IsNullOrWhiteSpace(value) && !value.EndsWith("." + Resources.A10AlarmFileExtension, StringComparison.Ordinal))
                {
                    return;
                }
                alarmConfigurationService.AlarmFileLocation = value;
                NotifyPropertyChanged(nameof(AlarmFileLocation));
            }
        }

        /// <summary>
        /// Unlike AlarmFileLocation, any string is accepted here, including null or blank.
        /// </summary>
        public string AlarmFolderLocation
        {
            get { return alarmConfigurationService.AlarmFolderLocation; }
            set
            {
                if (alarmConfigurationService.AlarmFolderLocation == value)
                {
                    return;
                }
                alarmConfigurationService.AlarmFolderLocation = value;
                NotifyPropertyChanged(nameof(AlarmFolderLocation));
            }
        }

        public PopUpMode AlarmPopupWindowMode
        {
            get { return this.alarmConfigurationService.PopupWindowMode; }
            set
            {
                if (this.alarmConfigurationService.PopupWindowMode == value)
                {
                    return;
                }
                this.alarmConfigurationService.PopupWindowMode = value;
                this.NotifyPropertyChanged(nameof(AlarmPopupWindowMode));
            }
        }

        public long DelayedParameterRange
        {
            get { return alarmConfigurationService.DelayedParameterRange; }
            set
            {
                if (alarmConfigurationService.DelayedParameterRange == value)
                {
                    return;
                }
                alarmConfigurationService.DelayedParameterRange = value;
                NotifyPropertyChanged(nameof(DelayedParameterRange));
            }
        }

        /// <summary>
        /// Fixed bounds of 2 seconds and 5 minutes, exposed read-only for the view; nothing in this
        /// class compares DelayedParameterRange against them.
        /// </summary>
        public TimeSpan MinimumDelayedParameterRange
        {
            get { return TimeSpan.FromSeconds(2); }
        }

        public TimeSpan MaximumDelayedParameterRange
        {
            get { return TimeSpan.FromMinutes(5); }
        }

        /// <summary>
        /// Read straight from the environment provider on each access; this class raises no change
        /// notification for it.
        /// </summary>
        public string AtlasProductVersion
        {
            get { return this.environmentInfoProvider.AtlasBuildVersion; }
        }

        public ICommand SelectAlarmFileLocation { get; private set; }

        public ICommand SelectAlarmFolderLocation { get; private set; }

        /// <summary>
        /// The service holds references to these handlers, so they are detached here; otherwise the
        /// service would keep this view model reachable and keep calling its NotifyPropertyChanged
        /// after disposal.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            this.UnsubscribeFromEvents();
        }

        private void InitialiseCommands()
        {
            this.SelectAlarmFolderLocation = new DelegateCommand(this.OpenSelectForAlarmFolderLocation);
            this.SelectAlarmFileLocation = new DelegateCommand(this.OpenSelectForAlarmFileLocation);
        }

        /// <summary>
        /// These four handlers pass changes raised by the service, whoever wrote them, on to the
        /// bound view.
        /// </summary>
        private void OnAlarmFileLocationChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(AlarmFileLocation));
        }

        private void OnAlarmFolderLocationChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(AlarmFolderLocation));
        }

        private void OnAlarmPopupWindowModeChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(nameof(AlarmPopupWindowMode));
        }

        private void OnDelayedParameterRangeChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(nameof(DelayedParameterRange));
        }

        private void OpenSelectForAlarmFileLocation()
        {
            // Builds a dialog filter of the form "label (*.ext)|*.ext" from resources and starts
            // browsing in the folder of the current alarm file.
            var fileLocation = this.dialogProvider.ShowOpenFileDialog($"{Resources.OpenAlarmFileLocationFilter} (*.{Resources.A10AlarmFileExtension})|*.{Resources.A10AlarmFileExtension}",
                    this.fileSystemProvider.GetDirectoryName(this.AlarmFileLocation));
            // A null or empty result counts as a cancelled dialog and leaves the setting
            // unchanged; a chosen path goes through the AlarmFileLocation setter, so the extension
            // check still applies.
            if (!string.IsNullOrEmpty(fileLocation))
            {
                this.AlarmFileLocation = fileLocation;
            }
        }

        private void OpenSelectForAlarmFolderLocation()
        {
            var folder = this.dialogProvider.ShowFolderBrowserDialog(this.AlarmFolderLocation);
            // Same cancel rule as the file dialog, and the folder is written through the property
            // so notification follows the change.
            if (!string.IsNullOrEmpty(folder))
            {
                this.AlarmFolderLocation = folder;
            }
        }

        /// <summary>
        /// Reloads the service from stored configuration, then raises PropertyChanged for all four
        /// editable settings so the view reads them again; AtlasProductVersion is not refreshed
        /// here.
        /// </summary>
        protected override void LoadConfiguration()
        {
            this.alarmConfigurationService.LoadFromConfig();
            this.NotifyPropertyChanged(nameof(AlarmFileLocation));
            this.NotifyPropertyChanged(nameof(AlarmFolderLocation));
            this.NotifyPropertyChanged(nameof(AlarmPopupWindowMode));
            this.NotifyPropertyChanged(nameof(DelayedParameterRange));
        }

        private void SubscribeToEvents()
        {
            this.alarmConfigurationService.AlarmFolderLocationChanged += OnAlarmFolderLocationChanged;
            this.alarmConfigurationService.AlarmFileLocationChanged += OnAlarmFileLocationChanged;
            this.alarmConfigurationService.AlarmPopupModeChanged += OnAlarmPopupWindowModeChanged;
            this.alarmConfigurationService.DelayedParameterRangeChanged += OnDelayedParameterRangeChanged;
        }

        private void UnsubscribeFromEvents()
        {
            this.alarmConfigurationService.AlarmFolderLocationChanged -= OnAlarmFolderLocationChanged;
            this.alarmConfigurationService.AlarmFileLocationChanged -= OnAlarmFileLocationChanged;
            this.alarmConfigurationService.AlarmPopupModeChanged -= OnAlarmPopupWindowModeChanged;
            this.alarmConfigurationService.DelayedParameterRangeChanged -= OnDelayedParameterRangeChanged;
        }
    }
}
