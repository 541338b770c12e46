/*
 * Backs the options page that lists stream API configurations and lets the user add, edit or
 * delete them. LoadConfiguration reads the folder setting, points the persistence service at the
 * configuration file in that folder and fills the observable list. Each command hands its work to
 * the editor service or the persistence service, then replaces StreamApiConfigurations with a
 * fresh collection built from GetAll, which raises a change notification for the view. Editing
 * keeps the edited entry at its former position and reselects it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor;
using ZenteRix.Plugins.StreamApiRecorder.Properties;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options
{
    internal sealed class StreamApiConfigurationViewModel : ConfigurationViewModelBase
    {
        internal static readonly Guid UniqueId = new Guid("52B9F3AB-29CF-4F40-8108-324FE07EF82B");
        private readonly IStreamApiConfigurationEditorService streamApiConfigurationEditorService;
        private readonly IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService;
        private ObservableCollection<IStreamApiConfiguration> streamApiConfigurations;
        private IStreamApiConfiguration selectedStreamApiConfiguration;

        public StreamApiConfigurationViewModel(
            IConfigurationService configurationService,
            IStreamApiConfigurationEditorService streamApiConfigurationEditorService,
            IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService) :
            base(configurationService)
        {
            this.streamApiConfigurationPersistenceService = streamApiConfigurationPersistenceService;
            this.streamApiConfigurationEditorService = streamApiConfigurationEditorService;
            AddStreamApiConfigurationCommand = new DelegateCommand(ExecuteAddStreamApiConfigurationCommand);
            EditStreamApiConfigurationCommand = new DelegateCommand(ExecuteEditStreamApiConfigurationCommand);
            DeleteStreamApiConfigurationCommand = new DelegateCommand(ExecuteRemoveStreamApiConfigurationCommand);
            Initialise();
        }

        public ObservableCollection<IStreamApiConfiguration> StreamApiConfigurations
        {
            get
            {
                return streamApiConfigurations;
            }
            set
            {
                // Setting the same collection instance again raises no PropertyChanged; every
                // command builds a new collection, so each refresh does notify.
                if (Equals(streamApiConfigurations, value))
                {
                    return;
                }

                streamApiConfigurations = value;
                NotifyPropertyChanged();
            }
        }

        public IStreamApiConfiguration SelectedStreamApiConfiguration
        {
            get
            {
                return selectedStreamApiConfiguration;
            }

            set
            {
                // Reference comparison: a reloaded object with the same UniqueGuid counts as a new
                // selection, which the edit command relies on when it reselects the updated
                // instance.
                if (ReferenceEquals(selectedStreamApiConfiguration, value))
                {
                    return;
                }

                selectedStreamApiConfiguration = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand AddStreamApiConfigurationCommand
        {
            get;
            private set;
        }

        public ICommand EditStreamApiConfigurationCommand
        {
            get;
            private set;
        }

        public ICommand DeleteStreamApiConfigurationCommand
        {
            get;
            private set;
        }

        protected override void LoadConfiguration()
        {
            // Reads the configuration folder from the configuration service using category, name
            // and setting keys taken from resources.
            ConfigurationService.TryGetStringValue(
                Resources.ConfigCategory,
                Resources.RecorderName,
                Resources.StreamApiConfigurationFolderSetting, out string streamingApiConfigurationPath);
            // The file name and extension are joined first and then combined with the folder, e.g.
            // folder C:\Data, name Streams and extension .json give C:\Data\Streams.json.
            streamApiConfigurationPersistenceService.UpdateFilePath(
                Path.Combine(
                    streamingApiConfigurationPath,
                    Resources.StreamApiConfigurationFileName +
                    Resources.StreamApiConfigurationFileExtension));
            // A new ObservableCollection makes the setter see a new instance, so the view is
            // notified.
            StreamApiConfigurations =
                new ObservableCollection<IStreamApiConfiguration>(
                    streamApiConfigurationPersistenceService.GetAll());
        }

        private void ExecuteAddStreamApiConfigurationCommand()
        {
            // With no argument the editor receives null, as on the edit path with no selection;
            // the list is reloaded once the call returns.
            streamApiConfigurationEditorService.OpenStreamApiConfigurationEditor();
            StreamApiConfigurations =
                new ObservableCollection<IStreamApiConfiguration>(
                    streamApiConfigurationPersistenceService.GetAll());
        }

        private void ExecuteEditStreamApiConfigurationCommand()
        {
            // The current selection, which may be null, goes to the editor before anything is
            // reloaded.
            streamApiConfigurationEditorService.OpenStreamApiConfigurationEditor(
                SelectedStreamApiConfiguration);

            // With nothing selected there is no position to restore, so the list is only reloaded.
            if (SelectedStreamApiConfiguration == null)
            {
                StreamApiConfigurations =
                    new ObservableCollection<IStreamApiConfiguration>(
                        streamApiConfigurationPersistenceService.GetAll());
                return;
            }

            // A configuration is selected here. The old index is captured before the list
            // is replaced below.
            var oldIndex = StreamApiConfigurations.ToList().FindIndex(x => x.UniqueGuid == SelectedStreamApiConfiguration.UniqueGuid); //get index of old configuration

            var configIdentifier = SelectedStreamApiConfiguration.UniqueGuid;
            var updatedConfigurationList = streamApiConfigurationPersistenceService.GetAll();
            var updatedStreamApiConfig = updatedConfigurationList.FirstOrDefault(x => x.UniqueGuid == configIdentifier);
            // If the edited configuration is no longer in the stored list, the view keeps its old
            // collection and selection.
            if (updatedStreamApiConfig == null)
            {
                return;
            }

            var newIndex = updatedConfigurationList.FindIndex(x => x.UniqueGuid == configIdentifier); //get index of the updated configuration
            // Example: the entry sat at index 1 before editing and comes back at index 3; it is
            // removed and reinserted at 1, so its row does not jump in the list.
            if (oldIndex != newIndex) //if the index has changed, move the updated configuration to the old index
            {
                updatedConfigurationList.Remove(updatedStreamApiConfig);
                updatedConfigurationList.Insert(oldIndex, updatedStreamApiConfig);
            }

            // Reselecting the fresh instance keeps the selection on an object in the new
            // collection rather than one from the replaced list.
            StreamApiConfigurations = new ObservableCollection<IStreamApiConfiguration>(updatedConfigurationList);
            SelectedStreamApiConfiguration = updatedStreamApiConfig;
        }

        private void ExecuteRemoveStreamApiConfigurationCommand()
        {
            // Removal goes through the persistence service, and the list is then rebuilt from it
            // rather than changed in place.
            streamApiConfigurationPersistenceService.Remove(SelectedStreamApiConfiguration);
            StreamApiConfigurations =
                new ObservableCollection<IStreamApiConfiguration>(
                    streamApiConfigurationPersistenceService.GetAll());
            // Selection moves to the first remaining configuration, or to null when the list is
            // empty.
            SelectedStreamApiConfiguration = StreamApiConfigurations.FirstOrDefault();
        }
    }
}
