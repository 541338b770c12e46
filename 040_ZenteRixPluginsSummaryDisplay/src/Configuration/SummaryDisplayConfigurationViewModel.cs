/*
 * View model for the summary display configuration page, exposing the snapshot folder and a
 * command to browse for it. LoadConfiguration reads the value from
 * ISummaryDisplayConfigurationService, and the SnapshotsDirectory setter saves it back. An edit
 * from the view or from the folder dialog is therefore persisted as soon as it is made.
 */
using System.Windows.Input;

using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.SummaryDisplay.Configuration {
    internal sealed class SummaryDisplayConfigurationViewModel : ConfigurationViewModelBase {
        private readonly IDialogProvider dialogProvider;
        private readonly ISummaryDisplayConfigurationService summaryDisplayConfigurationService;

        // Backing properties.
        private string snapshotsDirectory;

        public SummaryDisplayConfigurationViewModel(IDialogProvider dialogProvider, ISummaryDisplayConfigurationService summaryDisplayConfigurationService, IConfigurationService configurationService) : base(configurationService) {
            this.dialogProvider = dialogProvider;
            this.summaryDisplayConfigurationService = summaryDisplayConfigurationService;

            this.SelectSnapshotsDirectoryCommand = new DelegateCommand(this.SelectSnapshotsDirectory);

            Initialise();
        }

        public ICommand SelectSnapshotsDirectoryCommand { get; private set; }

        public string SnapshotsDirectory {
            get {
                return this.snapshotsDirectory;
            }

            set {
                // The service is written only when SetProperty reports a change, but the
                // notification below is raised either way.
                if (SetProperty(ref this.snapshotsDirectory, value, nameof(SnapshotsDirectory))) {
                    this.summaryDisplayConfigurationService.SetSnapshotsDirectory(this.snapshotsDirectory);
                }

                NotifyPropertyChanged(nameof(SnapshotsDirectory));
            }
        }

        protected override void LoadConfiguration() {
            // Sets the backing field directly, so loading neither writes the value back to the
            // service nor raises a change notification.
            this.snapshotsDirectory = summaryDisplayConfigurationService.GetSnapshotsDirectory();
        }

        private void SelectSnapshotsDirectory() {
            var selectedDirectory = dialogProvider.ShowFolderBrowserDialog(SnapshotsDirectory);
            // A null or empty dialog result leaves the folder unchanged; otherwise the value goes
            // through the setter so it is saved.
            if (!string.IsNullOrEmpty(selectedDirectory)) {
                SnapshotsDirectory = selectedDirectory;
            }
        }
    }
}
