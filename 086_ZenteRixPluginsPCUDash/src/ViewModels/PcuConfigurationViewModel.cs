/*
 * Backs the settings view for the auto-mapping of CAN parameters, the CAN bus identifier, the LED
 * status parameter name and the raw files path. LoadConfiguration reads the values from the
 * configuration service into the fields and then raises change notifications. Each property setter
 * writes back to the service only when its value actually changes. AvailableParametersNames is
 * recomputed from the composite session on every read. The constructor subscribes to a session
 * event that tells the view to read the names again, and OnDisposeManagedResources removes that
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.PCUDash.Interfaces;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
    internal sealed class PcuConfigurationViewModel : ConfigurationViewModelBase
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IPcuDashConfigurationService pcuDashConfigurationService;
        private readonly ISessionService sessionService;

        private bool autoMappingCANParameters;
        private string canBusIdentifier;
        private string ledStatusParameterName;
        private string rawFilesPath;

        public PcuConfigurationViewModel(
            ISessionService sessionService,
            IDialogProvider dialogProvider,
            IPcuDashConfigurationService pcuDashConfigurationService,
            IConfigurationService configurationService)
            : base(configurationService)
        {
            this.sessionService = sessionService;
            this.dialogProvider = dialogProvider;
            this.pcuDashConfigurationService = pcuDashConfigurationService;

            // Must be removed on dispose, since the session service's event otherwise keeps this
            // view model reachable.
            this.sessionService.CompositeSessionParametersChanged += HandleCompositeSessionParametersChanged;

            SelectRawFilesLocationCommand = new DelegateCommand(SelectRawFilesLocation);

            Initialise();
        }

        public bool AutoMappingCANParameters
        {
            get => autoMappingCANParameters;
            set
            {
                if (SetProperty(ref autoMappingCANParameters, value))
                    pcuDashConfigurationService.SetAutoMappingCANParameters(autoMappingCANParameters);
            }
        }

        /// <summary>
        /// Parameter names from all composite session containers, with duplicates removed and
        /// sorted by the default string comparer; the query is evaluated again on every
        /// enumeration.
        /// </summary>
        public IEnumerable<string> AvailableParametersNames =>
            sessionService.CompositeSessionContainerControllers.SelectMany(s => s.Parameters).Select(p => p.Name).Distinct().OrderBy(s => s);

        public string CanBusIdentifier
        {
            get => canBusIdentifier;
            set
            {
                if (SetProperty(ref canBusIdentifier, value))
                {
                    // Only text that parses as a whole number from 0 to 65535 is saved: "42" is
                    // stored as 42, while "70000" or "abc" stays in the field but never reaches
                    // the service.
                    var success = ushort.TryParse(canBusIdentifier, out var result);
                    if (success)
                    {
                        pcuDashConfigurationService.SetCanBusIdentifier(result);
                        NotifyPropertyChanged(nameof(CanBusIdentifier));
                    }
                }
            }
        }

        public string LedStatusParameterName
        {
            get => ledStatusParameterName;
            set
            {
                // A null or empty name is rejected: the field keeps its old value and the
                // notification makes the bound control read that value back.
                if (! string.IsNullOrEmpty(value))
                {
                    if (SetProperty(ref ledStatusParameterName, value))
                        pcuDashConfigurationService.SetLedStatusParameterName(ledStatusParameterName);
                }
                else
                {
                    NotifyPropertyChanged(nameof(LedStatusParameterName));
                }
            }
        }

        public string RawFilesPath
        {
            get => rawFilesPath;
            set
            {
                if (SetProperty(ref rawFilesPath, value))
                    pcuDashConfigurationService.SetRawFilesPath(rawFilesPath);
            }
        }

        public ICommand SelectRawFilesLocationCommand { get; private set; }

        protected override void LoadConfiguration()
        {
            // Fields are assigned directly so the setters do not write the just-loaded values back
            // to the service; the notifications below then refresh the view.
            autoMappingCANParameters = pcuDashConfigurationService.GetAutoMappingCANParameters();
            rawFilesPath = pcuDashConfigurationService.GetRawFilesPath();
            ledStatusParameterName = pcuDashConfigurationService.GetLedStatusParameterName();
            // The numeric identifier is held as text for editing and parsed back in the
            // CanBusIdentifier setter.
            canBusIdentifier = pcuDashConfigurationService.GetCanBusIdentifier().ToString();

            NotifyPropertyChanged(nameof(AutoMappingCANParameters));
            NotifyPropertyChanged(nameof(RawFilesPath));
            NotifyPropertyChanged(nameof(LedStatusParameterName));
            NotifyPropertyChanged(nameof(CanBusIdentifier));
        }

        protected override void OnDisposeManagedResources()
        {
            sessionService.CompositeSessionParametersChanged -= HandleCompositeSessionParametersChanged;

            base.OnDisposeManagedResources();
        }

        private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e) => NotifyPropertyChanged(nameof(AvailableParametersNames));

        private void SelectRawFilesLocation()
        {
            // The current path is offered as the dialog's starting folder; an empty result changes
            // nothing.
            var selectedFolder = dialogProvider.ShowFolderBrowserDialog(rawFilesPath);
            // When the path ends with a semicolon, the chosen folder is appended with its own
            // trailing semicolon, e.g. "A;" plus "B" gives "A;B;"; otherwise the chosen folder
            // replaces the whole path.
            if (!string.IsNullOrEmpty(selectedFolder))
                RawFilesPath = RawFilesPath.EndsWith(';'.ToString(), StringComparison.Ordinal) ? RawFilesPath + selectedFolder + ";" : selectedFolder;
        }
    }
}
