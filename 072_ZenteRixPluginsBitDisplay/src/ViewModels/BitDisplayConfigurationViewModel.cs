namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
    using System;
    using System.Windows.Input;
    using ZenteRix.Api.Configuration;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.BitDisplay.Interfaces;
    using ZenteRix.Plugins.BitDisplay.Properties;
    using ZenteRix.Api;
    using System.IO;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Viewmodel for Bit Display Configuration View.
    /// </summary>
    internal sealed class BitDisplayConfigurationViewModel
        : ConfigurationViewModelBase, IBitDisplayConfigurationViewModel
    {
        private const string BitConfigExtension = ".bcg";
        #region Fields

        private readonly IBitConfigurationService bitConfigurationService;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private string bitConfigurationFilePath;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BitDisplayConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="bitConfigurationService">
        /// The bit Config Service.
        /// </param>
        /// <param name="dialogProvider">
        /// The dialog Provider.
        /// </param>
        /// <param name="configurationService">
        /// The configuration Service.
        /// </param>
        /// <param name="fileSystemProvider">
        /// The File System Provider.
        /// </param>
        public BitDisplayConfigurationViewModel(
            IBitConfigurationService bitConfigurationService,
            IDialogProvider dialogProvider,
            IFileSystemProvider fileSystemProvider,
            IConfigurationService configurationService)
            : base(configurationService)
        {
            this.bitConfigurationService = bitConfigurationService;
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;

            // Loaded reads the path again through the property setter, which also writes it back
            // to the service.
            this.LoadedCommand = new DelegateCommand(this.ExecuteLoadedCommand);
            this.SelectBitConfigFilePathCommand = new DelegateCommand(this.SelectBitConfigFolderPath);

            // Calls the base Initialise, which may call LoadConfiguration, so the fields above
            // must already be set.
            this.Initialise();
        }

        #endregion

        #region Public Interface 

        /// <summary>
        /// Gets or sets the Bit configuration file path.
        /// </summary>
        /// <value>
        /// The Bit configuration file path.
        /// </value>
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is used for data binding to control.")]
        public string BitConfigurationFilePath
        {
            get
            {
                return this.bitConfigurationFilePath;
            }

            set
            {
                // Setting the property also pushes the path to the shared service, so every
                // assignment, including loads, writes it back.
                this.SetProperty(ref this.bitConfigurationFilePath, value, "BitConfigurationFilePath");
                this.bitConfigurationService.SetBitConfigurationFilePath(value);
            }
        }

        #endregion

        #region Public Commands

        /// <summary>
        /// Gets the loaded command.
        /// </summary>
        /// <value>
        /// The loaded command.
        /// </value>
        public ICommand LoadedCommand { get; }

        /// <summary>
        /// Gets or sets the select Bit config file path command.
        /// </summary>
        /// <value>
        /// The select Bit File Path command.
        /// </value>
        public ICommand SelectBitConfigFilePathCommand { get; set; }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Executes the loaded command.
        /// </summary>
        private void ExecuteLoadedCommand()
        {
            this.BitConfigurationFilePath = this.bitConfigurationService.GetBitConfigurationFilePath();
        }

        /// <summary>
        /// Selects the Bit config folder path.
        /// </summary>
        private void SelectBitConfigFolderPath()
        {
            // The dialog opens in the folder of the current file path.
            string fileToOpen = this.dialogProvider.ShowOpenFileDialog(
                Resources.BitDisplayConfigFilter, this.fileSystemProvider.GetDirectoryName(this.BitConfigurationFilePath));

            // A null or empty result means the dialog was cancelled, so nothing changes.
            if (string.IsNullOrEmpty(fileToOpen) == false)
            {
                // Only ".bcg" files are accepted, in any letter case. Any other extension shows an
                // error and keeps the old path.
                if (Path.GetExtension(fileToOpen)!.Equals(BitConfigExtension, StringComparison.OrdinalIgnoreCase))
                {
                    this.BitConfigurationFilePath = fileToOpen;
                }
                else
                {
                    this.dialogProvider.ShowErrorMessageBox(Resources.InvalidBitConfigFileSelectionMessage);
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        protected override void LoadConfiguration()
        {
            // Writes the field directly so that loading does not send the path back to the
            // service, then raises the change event by hand.
            this.bitConfigurationFilePath = this.bitConfigurationService.GetBitConfigurationFilePath();
            this.NotifyPropertyChanged("BitConfigurationFilePath");
        }
    }
}
