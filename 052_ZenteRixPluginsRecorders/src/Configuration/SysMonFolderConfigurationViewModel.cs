/*
 * Edits six paths held in the legacy configuration store. LoadConfiguration reads them into
 * properties, and bindings or the dialog commands change them. They are written back only when the
 * shared configuration service raises ConfigurationSaved. Every setter that really changes a value
 * marks the shared configuration dirty. On save, the unlock list folder is also sent to SQL Race
 * configuration as an RDA setting, and the ConfigurationSaved handler stays attached until the
 * object is disposed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Recorders.Properties;
using CommonResources = ZenteRix.Plugins.Recorders.Common.Properties.Resources;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    internal sealed class SysMonFolderConfigurationViewModel : ConfigurationViewModelBase
    {
        #region Fields

        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        /// <summary>
        /// Source and destination of all six values; the keys sit under the ATLAS\9.0\Preferences
        /// section, except the car database file, which uses an empty section.
        /// </summary>
        private readonly ILegacyConfigurationService legacyConfigurationService;
        /// <summary>
        /// Used only when saving, to mirror the unlock list folder as an RDA setting.
        /// </summary>
        private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;

        /// <summary>
        /// Backing fields for the six bound properties; each is null until its setter first runs.
        /// </summary>
        private string ancilliaryParametersFolder;
        private string baseFolder;
        private string carDefinitionsFile;
        private string customPgvFolder;
        private string loggingFolder;
        private string unlockListFolder;

        #endregion

        #region Constructors

        public SysMonFolderConfigurationViewModel(IDialogProvider dialogProvider, IFileSystemProvider fileSystemProvider,
                                                  IConfigurationService configurationService,
                                                  ILegacyConfigurationService legacyConfigurationService, ISqlRaceConfigurationService sqlRaceConfigurationService) : base(configurationService)
        {
            // The services are stored before Initialise, so they are already set if base
            // initialisation reaches the overrides here that use them.
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.legacyConfigurationService = legacyConfigurationService;
            this.sqlRaceConfigurationService = sqlRaceConfigurationService;

            Initialise();

            // Each dialog command passes its string parameter to the matching handler, which hands
            // it to the dialog provider.
            ShowBaseFolderDialogCommand =
                new DelegateCommand<string>(HandleShowBaseFolderDialogCommand);
            ShowLoggingFolderDialogCommand =
                new DelegateCommand<string>(HandleShowLoggingFolderDialogCommand);
            ShowCarDefinitionsFileDialogCommand =
                new DelegateCommand<string>(HandleShowCarDefinitionsFileDialogCommand);
            ShowAncilliaryParametersFolderDialogCommand =
                new DelegateCommand<string>(HandleShowAncilliaryParametersFolderDialogCommand);
            ShowUnlockListFolderDialogCommand =
                new DelegateCommand<string>(HandleShowUnlockListFolderDialogCommand);
            ShowCustomPgvFolderDialogCommand =
                new DelegateCommand<string>(HandleShowCustomPgvFolderDialogCommand);

            // Reload reruns LoadConfiguration, so values that differ from the store are replaced
            // and, through the setters, mark the configuration dirty.
            ReloadSettingsCommand =
                new DelegateCommand(LoadConfiguration);

            // Removed again in OnDisposeManagedResources; while attached, the service keeps this
            // object reachable and triggers its saves.
            ConfigurationService.ConfigurationSaved += HandleConfigurationSaved;
        }

        #endregion

        #region Properties

        public string AncilliaryParametersFolder
        {
            get { return ancilliaryParametersFolder; }
            set
            {
                // Returning on an equal value (string == compares text) keeps an unchanged
                // assignment from notifying the view or marking the configuration dirty; the other
                // five setters follow the same pattern.
                if (ancilliaryParametersFolder == value) return;

                ancilliaryParametersFolder = value;

                NotifyPropertyChanged(nameof(AncilliaryParametersFolder));
                SetDirty();
            }
        }

        public string BaseFolder
        {
            get { return baseFolder; }
            set
            {
                if (baseFolder == value) return;

                baseFolder = value;

                NotifyPropertyChanged(nameof(BaseFolder));
                SetDirty();
            }
        }

        public string CarDefinitionsFile
        {
            get { return carDefinitionsFile; }
            set
            {
                if (carDefinitionsFile == value) return;

                carDefinitionsFile = value;

                NotifyPropertyChanged(nameof(CarDefinitionsFile));
                SetDirty();
            }
        }

        public string CustomPgvFolder
        {
            get { return customPgvFolder; }
            set
            {
                if (customPgvFolder == value) return;

                customPgvFolder = value;

                NotifyPropertyChanged(nameof(CustomPgvFolder));
                SetDirty();
            }
        }

        public string LoggingFolder
        {
            get { return loggingFolder; }
            set
            {
                if (loggingFolder == value) return;

                loggingFolder = value;

                NotifyPropertyChanged(nameof(LoggingFolder));
                SetDirty();
            }
        }

        /// <summary>
        /// Set once in the constructor and not reassigned afterwards.
        /// </summary>
        public ICommand ReloadSettingsCommand { get; private set; }
        public ICommand ShowAncilliaryParametersFolderDialogCommand { get; private set; }
        public ICommand ShowBaseFolderDialogCommand { get; private set; }
        public ICommand ShowCarDefinitionsFileDialogCommand { get; private set; }
        public ICommand ShowCustomPgvFolderDialogCommand { get; private set; }
        public ICommand ShowLoggingFolderDialogCommand { get; private set; }
        public ICommand ShowUnlockListFolderDialogCommand { get; private set; }

        public string UnlockListFolder
        {
            get { return unlockListFolder; }
            set
            {
                if (unlockListFolder == value) return;

                unlockListFolder = value;

                NotifyPropertyChanged(nameof(UnlockListFolder));
                SetDirty();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Base defaults are registered first, then an empty-string default for each of the six
        /// keys that LoadConfiguration reads and SaveConfiguration writes, using the same section
        /// for each key.
        /// </summary>
        protected override void InitialiseDefaults()
        {
            base.InitialiseDefaults();

            legacyConfigurationService.SetDefaultValue("ATLAS\\9.0\\Preferences", Resources.Atlas9AncilliaryParametersFolders, string.Empty);
            legacyConfigurationService.SetDefaultValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9SystemMonitor7BaseFolder, string.Empty);
            legacyConfigurationService.SetDefaultValue(string.Empty, Resources.Atlas9CarDatabaseFile, string.Empty);
            legacyConfigurationService.SetDefaultValue("ATLAS\\9.0\\Preferences", Resources.Atlas9CustomPGVFolder, string.Empty);
            legacyConfigurationService.SetDefaultValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9ConfigFolder, string.Empty);
            legacyConfigurationService.SetDefaultValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9ParameterUnlockListDir, string.Empty);
        }

        /// <summary>
        /// Reads the six values in turn into one reused variable and assigns each through its
        /// property; the read results are not checked. Each setter marks the configuration dirty on
        /// a real change, so a load that brings in values different from the current ones leaves
        /// the configuration dirty.
        /// </summary>
        protected override void LoadConfiguration()
        {
            var value = string.Empty;

            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", Resources.Atlas9AncilliaryParametersFolders, out value, false);
            AncilliaryParametersFolder = value;

            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9SystemMonitor7BaseFolder, out value, false);
            BaseFolder = value;

            legacyConfigurationService.GetValue(string.Empty, Resources.Atlas9CarDatabaseFile, out value, false);
            CarDefinitionsFile = value;

            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", Resources.Atlas9CustomPGVFolder, out value, false);
            CustomPgvFolder = value;

            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9ConfigFolder, out value, false);
            LoggingFolder = value;

            legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9ParameterUnlockListDir, out value, false);
            UnlockListFolder = value;
        }

        protected override void OnDisposeManagedResources()
        {
            ConfigurationService.ConfigurationSaved -= HandleConfigurationSaved;
        }

        /// <summary>
        /// Saving follows the shared service: each ConfigurationSaved writes all six current
        /// values, changed or not.
        /// </summary>
        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            SaveConfiguration();
        }

        /// <summary>
        /// A string.Empty result from the dialog leaves the property unchanged, and any other
        /// result replaces it; the other four folder handlers work the same way.
        /// </summary>
        private void HandleShowAncilliaryParametersFolderDialogCommand(string path)
        {
            string folder = dialogProvider.ShowFolderBrowserDialog(path);
            if (folder != string.Empty) AncilliaryParametersFolder = folder;
        }

        private void HandleShowBaseFolderDialogCommand(string path)
        {
            string folder = dialogProvider.ShowFolderBrowserDialog(path);
            if (folder != string.Empty) BaseFolder = folder;
        }

        /// <summary>
        /// Filters to INI files with an All Files fallback and passes the directory of the current
        /// file name, taken from the file system provider. Unlike the folder handlers, it skips
        /// both null and empty results.
        /// </summary>
        private void HandleShowCarDefinitionsFileDialogCommand(string filename)
        {
            string file = dialogProvider.ShowOpenFileDialog("INI Files|*.ini|All Files|*.*",
                                                            fileSystemProvider.GetDirectoryName(filename));
            if (!string.IsNullOrEmpty(file)) CarDefinitionsFile = file;
        }

        private void HandleShowCustomPgvFolderDialogCommand(string path)
        {
            string folder = dialogProvider.ShowFolderBrowserDialog(path);
            if (folder != string.Empty) CustomPgvFolder = folder;
        }

        private void HandleShowLoggingFolderDialogCommand(string path)
        {
            string folder = dialogProvider.ShowFolderBrowserDialog(path);
            if (folder != string.Empty) LoggingFolder = folder;
        }

        private void HandleShowUnlockListFolderDialogCommand(string path)
        {
            string folder = dialogProvider.ShowFolderBrowserDialog(path);
            if (folder != string.Empty) UnlockListFolder = folder;
        }

        /// <summary>
        /// Writes all six values under the same section and key pairs used by LoadConfiguration and
        /// InitialiseDefaults. It then creates or updates the SQL Race RDA unlock list search path
        /// with the same UnlockListFolder value, so both stores agree.
        /// </summary>
        private void SaveConfiguration()
        {
            legacyConfigurationService.WriteValue("ATLAS\\9.0\\Preferences", Resources.Atlas9AncilliaryParametersFolders, AncilliaryParametersFolder);
            legacyConfigurationService.WriteValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9SystemMonitor7BaseFolder, BaseFolder);
            legacyConfigurationService.WriteValue(string.Empty, Resources.Atlas9CarDatabaseFile, CarDefinitionsFile);
            legacyConfigurationService.WriteValue("ATLAS\\9.0\\Preferences", Resources.Atlas9CustomPGVFolder, CustomPgvFolder);
            legacyConfigurationService.WriteValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9ConfigFolder, LoggingFolder);
            legacyConfigurationService.WriteValue("ATLAS\\9.0\\Preferences", CommonResources.Atlas9ParameterUnlockListDir, UnlockListFolder);

            sqlRaceConfigurationService.CreateOrUpdateRDASetting(ZenteRix.Plugins.Recorders.Properties.Resources.UnlockListSearchPathSetting, UnlockListFolder);
        }

        /// <summary>
        /// Every effective property change comes through here, flagging the shared configuration
        /// service rather than any state of this object.
        /// </summary>
        private void SetDirty()
        {
            ConfigurationService.MarkAsDirty();
        }

        #endregion

    }
}
