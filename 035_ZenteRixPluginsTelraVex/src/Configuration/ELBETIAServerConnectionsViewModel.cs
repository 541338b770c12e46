/*
 * Drives the configuration page that lists saved server connections and holds two timeout
 * settings. The list is a copy of what the persistence service returns and is rebuilt from it
 * after each add, edit or remove, so the service, not this collection, holds the real state. Both
 * timeouts are written to the configuration service as soon as their properties are set, and
 * LoadConfiguration fills them from it. Edit and Remove can run only while a connection is
 * selected.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using ZenteRix.Api.Configuration;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.TelraVex.Interfaces;
    using Properties;

    internal sealed class ELBETIAServerConnectionsViewModel : ConfigurationViewModelBase
    {
        internal static readonly Guid UniqueId = new Guid("1e69c46b-7a29-4895-b28f-9525356f1426");
        private readonly INASCARConnectionEditorService connectionEditorService;
        private ObservableCollection<INASCARServerConnection> serverConnections;
        private INASCARServerConnection selectedConnection;
        private int sessionCloseTimeout;
        private int configProcessingTimeout;
        private readonly INASCARConnectionPersistenceService persistenceService;

        public ELBETIAServerConnectionsViewModel(
            IConfigurationService configurationService,
            INASCARConnectionEditorService connectionEditorService,
            INASCARConnectionPersistenceService persistenceService) : base(configurationService)
        {
            this.connectionEditorService = connectionEditorService;
            this.persistenceService = persistenceService;
            ServerConnections = new ObservableCollection<INASCARServerConnection>(this.persistenceService.GetAll());
            Initialise();
            InitialiseCommands();
        }

        public ObservableCollection<INASCARServerConnection> ServerConnections
        {
            get => serverConnections;
            set
            {
                serverConnections = value;
                NotifyPropertyChanged(nameof(ServerConnections));
            }
        }

        public INASCARServerConnection SelectedConnection
        {
            get => selectedConnection;
            set
            {
                selectedConnection = value;
                NotifyPropertyChanged(nameof(SelectedConnection));
            }
        }

        public int SessionCloseTimeout
        {
            get => sessionCloseTimeout;
            set
            {
                sessionCloseTimeout = value;
                // Every assignment persists the value at once, including the assignments made in
                // LoadConfiguration.
                WriteValue(Resources.SessionCloseTimeoutSetting, value);
                NotifyPropertyChanged(nameof(SessionCloseTimeout));
            }
        }

        public int ConfigProcessingTimeout
        {
            get => configProcessingTimeout;
            set
            {
                configProcessingTimeout = value;
                WriteValue(Resources.ConfigProcessingTimeoutSetting, value);
                NotifyPropertyChanged(nameof(ConfigProcessingTimeout));
            }
        }

        public static string Title => Resources.ServerConnectionsName;
        
        public ICommand AddConnectionCommand { get; private set; }
        public ICommand RemoveConnectionCommand { get; private set; }
        public ICommand EditConnectionCommand { get; private set; }

        private void WriteValue(string settingName, int value)
        {
            ConfigurationService.WriteValue(Resources.RecordersConfigurationCategory, Resources.RecorderName, settingName, value, false);
        }
        
        private void ExecuteAddConnectionCommand()
        {
            // The editor is opened with no connection. The list is reloaded afterwards, so
            // anything the editor saved appears.
            connectionEditorService.OpenElbetiaConnectionEditor(null);
            ServerConnections = new ObservableCollection<INASCARServerConnection>(persistenceService.GetAll());
        }

        private void ExecuteEditConnectionCommand()
        {
            connectionEditorService.OpenElbetiaConnectionEditor(SelectedConnection);

            // The index is taken from the displayed list before that list is replaced, so it is
            // the position the user saw.
            var indexOfConnection = GetIndexOfConnection(SelectedConnection);

            var connectionIdentifier = SelectedConnection.Identifier;
            var serverConnections = persistenceService.GetAll();
            var editedConnection = serverConnections.FirstOrDefault(c => c.Identifier == connectionIdentifier);

            var indexOfEditedConnection = serverConnections.FindIndex(c => c.Identifier == editedConnection.Identifier);

            // Saving an edit removes the old entry and adds the updated one, which can move it in
            // the list that comes back. Example: A, B, C are shown and B at index 1 is edited; the
            // reload gives A, C, B, so B is found at 2, removed, and inserted at 1, restoring A,
            // B, C.
            if (indexOfEditedConnection != indexOfConnection)
            {
                serverConnections.RemoveAt(indexOfEditedConnection);
                serverConnections.Insert(indexOfConnection, editedConnection);
            }

            ServerConnections = new ObservableCollection<INASCARServerConnection>(serverConnections);
        }

        private int GetIndexOfConnection(INASCARServerConnection connection)
        {
            // Compares by Identifier, since the reloaded objects may be different instances;
            // returns -1 when no item matches.
            return ServerConnections.ToList().FindIndex(c => c.Identifier == connection.Identifier);
        }

        private void ExecuteRemoveConnectionCommand()
        {
            persistenceService.Remove(SelectedConnection);
            ServerConnections = new ObservableCollection<INASCARServerConnection>(persistenceService.GetAll());
            // Selection moves to the first remaining connection, or to null when the list is
            // empty, which makes the Edit and Remove conditions false.
            SelectedConnection = ServerConnections.FirstOrDefault();
        }

        private void InitialiseCommands()
        {
            AddConnectionCommand =
                new DelegateCommand(ExecuteAddConnectionCommand);

            EditConnectionCommand = new DelegateCommand(
                ExecuteEditConnectionCommand,
                () => SelectedConnection != null);
            RemoveConnectionCommand = new DelegateCommand(
                ExecuteRemoveConnectionCommand,
                () => SelectedConnection != null);
        }

        protected override void LoadConfiguration()
        {
            // Each value is read straight into its backing field and then assigned through its
            // property. That assignment raises a change notification and also writes the value
            // back to configuration.
            ConfigurationService.TryGetInt32Value(Resources.RecordersConfigurationCategory, 
                Resources.RecorderName, 
                Resources.SessionCloseTimeoutSetting, out sessionCloseTimeout);
            SessionCloseTimeout = sessionCloseTimeout;

            ConfigurationService.TryGetInt32Value(Resources.RecordersConfigurationCategory,
                Resources.RecorderName,
                Resources.ConfigProcessingTimeoutSetting, out configProcessingTimeout);
            ConfigProcessingTimeout = configProcessingTimeout;
        }
    }
}
