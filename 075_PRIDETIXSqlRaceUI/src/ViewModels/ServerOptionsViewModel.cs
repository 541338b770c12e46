/*
 * Edits the server listener settings: the enable flag, port, local IPv4 address and database
 * connection. The constructor fills the connection list and selects the connection whose
 * connection string matches the stored one. It then loads the machine's IPv4 addresses and applies
 * the stored address through a setter that ignores any address not valid for this machine. The
 * refresh path saves the selected identifier, clears the list and re-adds connections on the
 * captured dispatcher as the service reports them. GetSettings reads the fields back into a new
 * ServerSettings.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.IoC;
using PRIDETIX.SqlRace.UI.Model;
using PRIDETIX.SqlRace.UI.Mvvm;
using PRIDETIX.SqlRace.UI.Mvvm.Validation;
using PRIDETIX.SqlRace.UI.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class ServerOptionsViewModel : DialogViewModelBase<ServerOptionsViewModel>
    {
        private readonly IDatabaseConnectionService connectionService;
        /// <summary>
        /// Captured on the constructing thread, so the connection callbacks run on whichever thread
        /// created the view model.
        /// </summary>
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private ICommand connectionsCommand;
        private DatabaseConnection selectedDatabaseConnection;
        /// <summary>
        /// Holds the selection's identifier across a refresh, so UpdateConnectionsList can reselect
        /// the connection.
        /// </summary>
        private string selectedDatabaseConnectionIdentifier;
        private bool enableListener;
        private string selectedIpAddress;
        private string port;
        private IEnumerable<string> ipAddresses;

        public ServerOptionsViewModel(IDatabaseConnectionService connectionService, ServerSettings serverSettings)
        {
            this.connectionService = connectionService;
            // Need to convert collection type
            var connectionsList = connectionService.GetDatabaseConnections();
            // Copying the list into an ObservableCollection lets later Clear and Add calls update
            // the bound list.
            DatabaseConnections = new ObservableCollection<DatabaseConnection>(connectionsList);

            Port = serverSettings.PortNumber;
            ListenerEnabled = serverSettings.ListenerEnabled;
            // Stays null when no listed connection has the stored connection string, which then
            // fails the Required rule.
            SelectedDatabaseConnection = connectionsList.FirstOrDefault(x => x.GetConnectionString() == serverSettings.ConnectionString);
            IpAddresses = Network.GetIpAddressesV4();
            // A stored address that is not valid for this machine is dropped. The selection then
            // stays null, and the Required rule asks for a new address.
            SelectedIpAddress = serverSettings.IpAddress;
        }

        public ObservableCollection<DatabaseConnection> DatabaseConnections { get; set; }

        public ICommand ConnectionsCommand =>
            connectionsCommand ?? (connectionsCommand = new RelayCommand<object>(
                o => ShowConnectionManager(), o => true));

        [Required(ErrorMessage = "Please select a database connection.")]
        public DatabaseConnection SelectedDatabaseConnection
        {
            get => selectedDatabaseConnection;
            set
            {
                selectedDatabaseConnection = value;
                OnPropertyChanged(() => SelectedDatabaseConnection);
            }
        }

        public bool ListenerEnabled
        {
            get => enableListener;
            set
            {
                enableListener = value;
                OnPropertyChanged(() => ListenerEnabled);
                // Revalidates after toggling the listener, keeping the error state current.
                ValidateExplicitly();
            }
        }

        public IEnumerable<string> IpAddresses
        {
            get => ipAddresses;
            set
            {
                ipAddresses = value;
                OnPropertyChanged(() => IpAddresses);
            }
        }

        [Required(ErrorMessage = "Please select an IP Address.")]
        public string SelectedIpAddress
        {
            get => selectedIpAddress;
            set
            {
                // Addresses not valid for this machine are ignored silently: the field keeps its
                // previous value and no change notification is raised.
                if (Network.IsValidAddressForCurrentMachine(value))
                {
                    selectedIpAddress = value;
                    OnPropertyChanged(() => SelectedIpAddress);
                }
            }
        }

        /// <summary>
        /// Port is kept as a string and is passed to ServerSettings exactly as entered.
        /// </summary>
        [Required(ErrorMessage = "Please select a port number.")]
        [Range(1, 65535, ErrorMessage = "Please enter port number between 1 and 65535.")]
        public string Port
        {
            get => port;

            set
            {
                port = value;
                OnPropertyChanged(() => Port);
            }
        }

        /// <summary>
        /// Requires a selected connection, because the connection string is read from
        /// selectedDatabaseConnection without a null check.
        /// </summary>
        public ServerSettings GetSettings() => new (enableListener, port, selectedIpAddress, selectedDatabaseConnection.GetConnectionString());

        private void ShowConnectionManager()
        {
            // Shows the connection manager through the locator's service instance, then rebuilds
            // the list from the injected service.
            var connectionService = ServiceLocator.Current.GetInstance<IDatabaseConnectionService>();
            connectionService.ShowConnectionManager();
            RefreshDatabaseConnections();
        }

        public void RefreshDatabaseConnections()
        {
            // Fix for resetting ui dependency property
            if (SelectedDatabaseConnection != null)
            {
                // Saves the identifier before clearing the selection, so the selection can come
                // back once the connection is re-added.
                selectedDatabaseConnectionIdentifier = SelectedDatabaseConnection.Identifier;
                SelectedDatabaseConnection = null;
            }

            DatabaseConnections.Clear();
            // A new subscription is added on every refresh, and the identifier check in the
            // handler absorbs the repeated calls this can cause.
            connectionService.GetValidDatabaseConnectionCompleted += GetValidDatabaseConnectionCompleted;
            connectionService.GetValidDatabaseConnectionsAsync();
        }

        private void GetValidDatabaseConnectionCompleted(object sender, DatabaseConnectionArgs e)
        {
            // Skips connections already in the list by identifier, so each connection is added at
            // most once.
            if (DatabaseConnections.FirstOrDefault(x => x.Identifier == e.Connection.Identifier) == null)
            {
                // Invoke blocks until UpdateConnectionsList has run on the captured dispatcher, so
                // the next duplicate check already sees the added item.
                dispatcher.Invoke(DispatcherPriority.Input, new System.Action<DatabaseConnection>(UpdateConnectionsList), e.Connection);
            }
        }

        private void UpdateConnectionsList(DatabaseConnection databaseConnection)
        {
            DatabaseConnections.Add(databaseConnection);
            // Reselects the connection that was selected before the refresh. If it is not reported
            // again, the selection stays null.
            if (databaseConnection.Identifier == selectedDatabaseConnectionIdentifier)
            {
                SelectedDatabaseConnection = databaseConnection;
            }
        }
    }
}
