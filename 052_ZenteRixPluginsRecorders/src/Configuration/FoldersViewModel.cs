/*
 * Backs a settings page with two folders. The configuration folder is kept in the recorders
 * category of the configuration service, and the default data path is kept by the legacy
 * configuration service under a fixed subkey. Each setter writes to its store as soon as the value
 * changes, so text edits, folder dialogs and loading all persist at once. LoadConfiguration fills
 * both properties through those setters and falls back to the ATLAS folder under My Documents when
 * no data path is stored.
 */
using System.Windows.Input;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Recorders.Properties;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    internal sealed class FoldersViewModel : ConfigurationViewModelBase
    {
        /// <summary>
        /// Subkey and value name under which the legacy service holds the default data path.
        /// </summary>
        private const string DataFolderSubKey = @"ATLAS\9.0\Preferences";
        private const string DataFolderSettingName = "DataFolder";

        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly ILegacyConfigurationService legacyConfigurationService;
        private string configurationFolder;
        private string defaultDataPath;

        public FoldersViewModel(IDialogProvider dialogProvider, IConfigurationService configurationService, ILegacyConfigurationService legacyConfigurationService, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
            : base(configurationService)
        {
            this.dialogProvider = dialogProvider;
            this.legacyConfigurationService = legacyConfigurationService;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

            this.ConfigurationFoldersDialogCommand = new DelegateCommand<string>(this.HandleConfigurationFoldersDialogCommand);

            this.DefaultDataPathDialogCommand = new DelegateCommand<string>(this.HandleDefaultDataPathDialogCommand);

            this.Initialise();
        }

        public string ConfigurationFolder
        {
            get { return this.configurationFolder; }

            set
            {
                // An unchanged value skips both the write and the notification. The write happens
                // before the field is set, so if it throws, the field keeps its old value.
                if (this.configurationFolder == value)
                {
                    return;
                }

                this.ConfigurationService.WriteValue(Api.Properties.Resources.RecordersConfigurationCategory, Resources.RecordersConfigurationFolders, Resources.RecordersConfigurationFolders, value, false);

                this.configurationFolder = value;
                this.NotifyPropertyChanged(nameof(this.ConfigurationFolder));
            }
        }

        public ICommand ConfigurationFoldersDialogCommand { get; }

        public string DefaultDataPath
        {
            get { return this.defaultDataPath; }

            set
            {
                // Follows the same pattern as ConfigurationFolder, but the value goes to the
                // legacy store.
                if (this.defaultDataPath == value)
                {
                    return;
                }

                this.legacyConfigurationService.WriteValue(DataFolderSubKey, DataFolderSettingName, value);

                this.defaultDataPath = value;
                this.NotifyPropertyChanged(nameof(this.DefaultDataPath));
            }
        }

        public ICommand DefaultDataPathDialogCommand { get; }

        protected override void LoadConfiguration()
        {
            this.ConfigurationService.TryGetStringValue(Api.Properties.Resources.RecordersConfigurationCategory, Resources.RecordersConfigurationFolders, Resources.RecordersConfigurationFolders, out string configurationFolder);
            // Goes through the setter, so any value that differs from the current field is written
            // straight back to the service; for example, on a first load the field is still null.
            this.ConfigurationFolder = configurationFolder;

            this.legacyConfigurationService.GetValue(DataFolderSubKey, DataFolderSettingName, out string dataFolderSubKeyValue, true);
            // A missing stored value (null) falls back to the My Documents ATLAS root, which the
            // setter then writes to the legacy store.
            this.DefaultDataPath = dataFolderSubKeyValue ?? this.atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder;

            this.NotifyPropertyChanged(nameof(this.LoadConfiguration));
        }

        private void HandleConfigurationFoldersDialogCommand(string path)
        {
            // The command parameter is handed to the folder dialog; an empty result, as on cancel,
            // keeps the current folder.
            string newFolder = this.dialogProvider.ShowFolderBrowserDialog(path);
            if (newFolder != string.Empty)
            {
                this.ConfigurationFolder = newFolder;
            }
        }

        private void HandleDefaultDataPathDialogCommand(string path)
        {
            // Handled the same way for the data path; a chosen folder is written to the legacy
            // store by the setter.
            string newFolder = this.dialogProvider.ShowFolderBrowserDialog(path);
            if (newFolder != string.Empty)
            {
                this.DefaultDataPath = newFolder;
            }
        }
    }
}
