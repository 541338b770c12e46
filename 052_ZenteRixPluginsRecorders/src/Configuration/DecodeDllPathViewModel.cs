/*
 * Edits the decode DLL path for one stream. Load pulls the stream code and path from the
 * decode-path service, the Path property and the browse command change the value, and Save writes
 * it back. Load must come first, since it sets the stream number and the baseline path that Save
 * compares against. Every Path assignment marks the shared configuration dirty.
 */
using System.Windows.Input;

using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    public sealed class DecodeDllPathViewModel : ViewModelBase
    {
        private readonly IConfigurationService configurationService;
        private readonly IDecodeDllPathsConfigurationService decodeDllPathsConfigurationService;
        private readonly IDialogProvider dialogProvider;

        private string path;
        /// <summary>
        /// Baseline for Save: set by a successful Load and updated after each write.
        /// </summary>
        private string originalPath;
        /// <summary>
        /// Stream that the last successful Load used; Save writes to it, so it stays zero until a
        /// load succeeds.
        /// </summary>
        private int streamNumber;

        public DecodeDllPathViewModel(IConfigurationService configurationService, IDecodeDllPathsConfigurationService decodeDllPathsConfigurationService, IDialogProvider dialogProvider)
        {
            this.configurationService = configurationService;
            this.decodeDllPathsConfigurationService = decodeDllPathsConfigurationService;
            this.dialogProvider = dialogProvider;

            this.BrowseCommand = new DelegateCommand(this.Browse);
        }

        public string StreamCode { get; private set; }

        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                // There is no equality check, so assigning the same value still marks the
                // configuration dirty and raises a change notification.
                this.path = value;
                this.configurationService.MarkAsDirty();
                this.NotifyPropertyChanged(nameof(this.Path));
            }
        }

        public ICommand BrowseCommand { get; }

        public bool Load(int streamNumber)
        {
            // On failure nothing is changed, so any earlier successful load stays in effect.
            if (!this.decodeDllPathsConfigurationService.GetPath(streamNumber, out string streamCode, out string path))
            {
                return false;
            }

            this.streamNumber = streamNumber;
            this.StreamCode = streamCode;
            // Writes the field rather than the property so that loading does not mark the
            // configuration dirty; the notification is raised by hand instead.
            this.path = path;
            this.NotifyPropertyChanged(nameof(this.Path));
            this.originalPath = path;
            return true;
        }

        public void Save()
        {
            // Writes only when the path differs from the last loaded or saved value, so a browse
            // back to the same file saves nothing.
            if (this.Path != this.originalPath)
            {
                this.decodeDllPathsConfigurationService.SavePath(this.streamNumber, this.Path);
                this.originalPath = this.Path;
            }
        }

        private void Browse()
        {
            // A null or empty result, as on cancel, leaves the path untouched; a chosen file goes
            // through the setter and marks the configuration dirty.
            string path = this.dialogProvider.ShowOpenFileDialog("DLL files (*.dll)|*.dll|All files (*.*)|*.*");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            this.Path = path;
        }
    }
}
