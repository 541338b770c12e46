/*
 * Backs the decode DLL configuration page: it loads the debug flag and one DecodeDllPathViewModel
 * per stored stream, and writes them back when the configuration service raises
 * ConfigurationSaved. Edits to DebugDecodeDll only mark the configuration dirty, and the actual
 * write waits for that save event, which Dispose unsubscribes again. ResetCommand sets every
 * listed stream to DefaultDll.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    public sealed class DecodeDllPathsViewModel : ConfigurationViewModelBase
    {
        private readonly IDecodeDllPathsConfigurationService decodeDllPathsConfigurationService;
        private readonly IDialogProvider dialogProvider;

        private bool debugDecodeDll;
        /// <summary>
        /// Flag as last loaded or saved; it is compared on save so an unchanged flag is not
        /// rewritten.
        /// </summary>
        private bool originalDebugDecodeDll;

        public DecodeDllPathsViewModel(
            IConfigurationService configurationService,
            IDecodeDllPathsConfigurationService decodeDllPathsConfigurationService,
            IDialogProvider dialogProvider) : base(configurationService)
        {
            this.decodeDllPathsConfigurationService = decodeDllPathsConfigurationService;
            this.dialogProvider = dialogProvider;
            ResetCommand = new DelegateCommand(ResetPaths);

            ConfigurationService.ConfigurationSaved += ConfigurationServiceOnConfigurationSaved;
            Initialise();
        }

        public ObservableCollection<DecodeDllPathViewModel> DecodeDllPaths { get; } = new ObservableCollection<DecodeDllPathViewModel>();

        public ICommand ResetCommand { get; }

        public bool DebugDecodeDll
        {
            get => debugDecodeDll;
            set
            {
                debugDecodeDll = value;
                ConfigurationService.MarkAsDirty();
                NotifyPropertyChanged(nameof(DebugDecodeDll));
            }
        }

        protected override void LoadConfiguration()
        {
            // Assigns the field rather than the property so loading does not call MarkAsDirty.
            this.debugDecodeDll = decodeDllPathsConfigurationService.GetDebugDecodeDll();
            NotifyPropertyChanged(nameof(DebugDecodeDll));

            this.originalDebugDecodeDll = decodeDllPathsConfigurationService.GetDebugDecodeDll();

            this.DecodeDllPaths.Clear();

            var i = 0;
            // Probes streams 0, 1, 2 and so on until Load fails, so the list only holds the
            // unbroken run from stream 0: with streams 0 to 15 stored it holds 16 entries, and a
            // missing stream 3 would stop it at 3.
            while (true)
            {
                var decodeDllPathViewModel = new DecodeDllPathViewModel(this.ConfigurationService, this.decodeDllPathsConfigurationService, this.dialogProvider);
                if (!decodeDllPathViewModel.Load(i))
                {
                    break;
                }

                this.DecodeDllPaths.Add(decodeDllPathViewModel);
                i++;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            ConfigurationService.ConfigurationSaved -= ConfigurationServiceOnConfigurationSaved;
            base.Dispose(isDisposing);
        }

        private void ResetPaths()
        {
            foreach (var decodeDllPathViewModel in DecodeDllPaths)
            {
                // Only streams present in the list are reset.
                decodeDllPathViewModel.Path = DecodeDllPathsConfigurationService.DefaultDll;
            }
        }

        private void ConfigurationServiceOnConfigurationSaved(object sender, EventArgs e)
        {
            if (DebugDecodeDll != originalDebugDecodeDll)
            {
                this.decodeDllPathsConfigurationService.SaveDebugDecodeDll(DebugDecodeDll);
                // After a write the original is updated so the next save compares against the
                // stored value.
                originalDebugDecodeDll = DebugDecodeDll;
            }

            foreach (var decodeDllPathViewModel in DecodeDllPaths)
            {
                decodeDllPathViewModel.Save();
            }
        }
    }
}
