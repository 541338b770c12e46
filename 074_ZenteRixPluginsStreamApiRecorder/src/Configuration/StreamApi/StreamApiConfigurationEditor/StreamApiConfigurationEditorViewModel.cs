/*
 * Backs the configuration editor dialog: it copies one configuration's values into bindable
 * properties, checks them through IsConfigurationOk, and on OK builds a new configuration and
 * saves it through the persistence service. A list of all stored configurations, read with GetAll,
 * serves two purposes: rejecting a name already held under another Guid, and finding the entry to
 * replace. Partition mapping rows live in the child view model. This class re-reads them when the
 * child raises its selection-changed or deleted event, and once more on OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor
{
    internal class StreamApiConfigurationEditorViewModel : ViewModelBase
    {
        private readonly IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService;
        private string friendlyName;
        private string brokerUrl;
        private StreamCreationStrategy streamCreationStrategy;
        private IReadOnlyList<PartitionMapping> partitionMappings;
        private string domainName;
        private Guid uniqueGuid;

        public StreamApiConfigurationEditorViewModel(
        IStreamApiConfigurationPersistenceService streamApiConfigurationPersistenceService,
        IStreamApiConfiguration streamApiConfiguration,
        IPartitionMappingViewModel partitionMappingViewModel)
        {
            // Every value of the strategy enum is offered for selection.
            this.StreamCreationStrategies = Enum.GetValues<StreamCreationStrategy>();

            this.streamApiConfigurationPersistenceService = streamApiConfigurationPersistenceService;

            this.OkCommand = new DelegateCommand(this.ExecuteOkCommand);

            this.PartitionMappingViewModel = partitionMappingViewModel;

            // The child's rows start from the configuration's own mappings before the event
            // handlers are attached.
            this.PartitionMappingViewModel.UpdatePartitionMappings(streamApiConfiguration.StreamingApiConfiguration.PartitionMappings);

            this.PartitionMappingViewModel.PartitionMappingSelectionChanged += this.HandlePartitionMappingChange;

            this.PartitionMappingViewModel.PartitionMappingSelectionDeleted += this.HandlePartitionMappingChange;

            this.SetPropertiesFromSetting(streamApiConfiguration);
        }

        public IPartitionMappingViewModel PartitionMappingViewModel { get; }

        /// <summary>
        /// Evaluated on each read; none of the setters in this class raise a change notification
        /// for it.
        /// </summary>
        public bool IsConfigurationOk => this.CheckConfiguration();

        public string FriendlyName
        {
            get => this.friendlyName;
            set
            {
                // Setting the same value returns early, so no change notification is raised.
                if (this.friendlyName == value)
                {
                    return;
                }

                this.friendlyName = value;
                this.NotifyPropertyChanged(nameof(FriendlyName));
            }
        }

        public string BrokerUrl
        {
            get => this.brokerUrl;
            set
            {
                if (this.brokerUrl == value)
                {
                    return;
                }

                this.brokerUrl = value;
                this.NotifyPropertyChanged(nameof(BrokerUrl));
            }
        }

        public StreamCreationStrategy SelectedStreamCreationStrategy
        {
            get => this.streamCreationStrategy;
            set
            {
                if (this.streamCreationStrategy == value)
                {
                    return;
                }

                this.streamCreationStrategy = value;
                this.NotifyPropertyChanged(nameof(SelectedStreamCreationStrategy));
            }
        }

        private IEnumerable<StreamCreationStrategy> streamCreationStrategies;

        public IEnumerable<StreamCreationStrategy> StreamCreationStrategies
        {
            get => this.streamCreationStrategies;
            set
            {
                if (Equals(this.streamCreationStrategies, value))
                {
                    return;
                }

                this.streamCreationStrategies = value;
                this.NotifyPropertyChanged(nameof(StreamCreationStrategies));
            }
        }

        public string DomainName
        {
            get => this.domainName;
            set
            {
                if (this.domainName == value)
                {
                    return;
                }

                this.domainName = value;
                this.NotifyPropertyChanged(nameof(DomainName));
            }
        }

        public ICommand OkCommand { get; private set; }

        private IStreamApiConfiguration selectedStreamApiConfiguration;
        private IList<IStreamApiConfiguration> streamApiConfigurations;

        private void SetPropertiesFromSetting(IStreamApiConfiguration streamApiConfiguration)
        {
            // Snapshot of all stored configurations, used by the duplicate-name check and by the
            // save step.
            this.streamApiConfigurations = this.streamApiConfigurationPersistenceService.GetAll();

            this.selectedStreamApiConfiguration = streamApiConfiguration;

            var streamingApiConfiguration = streamApiConfiguration.StreamingApiConfiguration;

            this.BrokerUrl = streamingApiConfiguration.BrokerUrl;

            this.FriendlyName = streamApiConfiguration.Name;
            this.SelectedStreamCreationStrategy = streamingApiConfiguration.StreamCreationStrategy;

            // A null mapping list becomes empty, so the Count check in CheckConfiguration has a
            // list to read.
            this.partitionMappings = streamingApiConfiguration.PartitionMappings ?? new List<PartitionMapping>();
            this.DomainName = streamingApiConfiguration.Domain;
            // The Guid is kept so that a save replaces the matching stored entry and the name
            // check does not count the configuration against itself.
            this.uniqueGuid = streamApiConfiguration.UniqueGuid;
        }

        private bool CheckConfiguration()
        {
            if (string.IsNullOrEmpty(this.BrokerUrl) || string.IsNullOrEmpty(this.FriendlyName)) { return false; }

            // Partition-based creation needs at least one mapping; topic-based creation passes
            // with none.
            if (this.SelectedStreamCreationStrategy == StreamCreationStrategy.PartitionBased &&
                this.partitionMappings.Count == 0)
            { return false; }

            // Example: editing a configuration named Server A under its own Guid still passes. A
            // new configuration named Server A, with a fresh Guid, fails while the stored one
            // exists.
            return !this.streamApiConfigurations.Any(
                x => x.Name == this.FriendlyName
                && x.UniqueGuid != this.uniqueGuid);
        }

        private void HandlePartitionMappingChange(object sender, PartitionMappingDto e)
        {
            // Runs for both selection changes and deletions. Edits typed into an existing row are
            // picked up only by a later event or by OK.
            this.partitionMappings = this.PartitionMappingViewModel.GetPartitionMappings();
        }

        private void ExecuteOkCommand()
        {
            // Read again so that cell edits made since the last child event are included in the
            // saved configuration.
            this.partitionMappings = this.PartitionMappingViewModel.GetPartitionMappings();

            // A new object is built rather than the old one changed. Apart from the name, Guid,
            // strategy, broker, mappings and domain, the arguments repeat the values used for a
            // new default configuration.
            this.selectedStreamApiConfiguration = new StreamApiConfiguration(
                this.FriendlyName,
                this.uniqueGuid,
                new StreamingApiConfiguration(
                    this.SelectedStreamCreationStrategy,
                    this.BrokerUrl,
                    this.partitionMappings,
                    13579,
                    true,
                    true,
                    false,
                    "",
                    false,
                    3,
                    1,
                    this.DomainName));

            // Looks up the entry by Guid in the snapshot. When a match is found, the stored entry
            // is removed before the new one is added, so the save replaces it; otherwise the
            // configuration is added as new.
            var matchedApiConfiguration = streamApiConfigurations.FirstOrDefault(x =>
                x.UniqueGuid
                == this.selectedStreamApiConfiguration.UniqueGuid);

            if (matchedApiConfiguration != null)
            {
                this.streamApiConfigurationPersistenceService.Remove(matchedApiConfiguration);
            }

            this.streamApiConfigurationPersistenceService.Add(this.selectedStreamApiConfiguration);

            // The snapshot is refreshed so that later checks and saves see the configuration just
            // written.
            this.streamApiConfigurations = this.streamApiConfigurationPersistenceService.GetAll();
        }
    }
}
