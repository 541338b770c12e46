/*
 * Edits metrics settings in a dialog. The constructor copies the stored values into four settings
 * objects and picks the database connection whose connection string matches the stored one. The
 * connection list can be rebuilt after the connection manager is shown. RefreshDatabaseConnections
 * remembers the selected identifier, clears the list and starts an asynchronous query. Each
 * completion event then adds a connection on the dispatcher captured at construction, reselecting
 * it when its identifier matches. GetSettings turns the edited objects back into one
 * MetricsSettings and parses the external address and port into an endpoint.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.IoC;
using PRIDETIX.SqlRace.UI.Model;
using PRIDETIX.SqlRace.UI.Mvvm;
using PRIDETIX.SqlRace.UI.Mvvm.Validation;
using PRIDETIX.SqlRace.UI.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows.Input;
using System.Windows.Threading;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class MetricsOptionsViewModel : DialogViewModelBase<MetricsOptionsViewModel>
    {
        private readonly IDatabaseConnectionService connectionService;
        /// <summary>
        /// Captured on the constructing thread, so completion callbacks are marshalled to whichever
        /// thread created the view model.
        /// </summary>
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private ICommand connectionsCommand;
        private DatabaseConnection selectedDatabaseConnection;
        /// <summary>
        /// Holds the selection's identifier while the list is rebuilt, so UpdateConnectionsList can
        /// restore the selection afterwards.
        /// </summary>
        private string selectedDatabaseConnectionIdentifier;
        /// <summary>
        /// The edited values live in these objects, which are exposed through read-only properties.
        /// Edits therefore land on the objects themselves, and GetSettings reads them back.
        /// </summary>
        private readonly IExternalMetricsSettings externalMetricsSettings = new ExternalMetricsSettings();
        private readonly IMetricsSettings recordersMetricsSettings = new MetricsSettings();
        private readonly IMetricsSettings sqlRaceMetricsSettings = new MetricsSettings();
        private readonly IPrometheusMetricsSettings prometheusMetricsSettings = new PrometheusMetricsSettings();

        public MetricsOptionsViewModel(IDatabaseConnectionService connectionService, PRIDETIX.SqlRace.Common.ConfigurationStore.MetricsSettings metricsSettings)
        {
            this.connectionService = connectionService;
            // Need to convert collection type
            var connectionsList = connectionService.GetDatabaseConnections();
            // Wrapping the list in an ObservableCollection lets the later Clear and Add calls
            // update the bound list.
            DatabaseConnections = new ObservableCollection<DatabaseConnection>(connectionsList);
            // Stays null when no connection matches the stored connection string. If metrics are
            // enabled, the RequiredIf rule then reports the missing selection.
            SelectedDatabaseConnection = connectionsList.FirstOrDefault(x => x.GetConnectionString() == metricsSettings.ConnectionString);

            sqlRaceMetricsSettings.Enabled = metricsSettings.Enabled;
            externalMetricsSettings.Enabled = metricsSettings.UseExternalMetrics;
            externalMetricsSettings.Port = metricsSettings.PortNumber;
            externalMetricsSettings.IpAddress = metricsSettings.IpAddress;

            recordersMetricsSettings.Enabled = metricsSettings.RecorderMetricsEnabled;

            prometheusMetricsSettings.Port = metricsSettings.PrometheusMetricsPort;
            prometheusMetricsSettings.Enabled = metricsSettings.PrometheusMetricsEnabled;
            Network.GetIpAddressesV4();
        }

        public ObservableCollection<DatabaseConnection> DatabaseConnections { get; set; }

        public ICommand ConnectionsCommand =>
            connectionsCommand ?? (connectionsCommand = new RelayCommand<object>(
                o => ShowConnectionManager(), o => true));

        /// <summary>
        /// Required only while MetricsEnabled is true, that is while SQL Race or external metrics
        /// is on. The recorder and Prometheus flags do not count toward it.
        /// </summary>
        [RequiredIf("MetricsEnabled", true, ErrorMessage = "Please select a database connection.")]
        public DatabaseConnection SelectedDatabaseConnection
        {
            get => selectedDatabaseConnection;
            set
            {
                selectedDatabaseConnection = value;
                OnPropertyChanged(() => SelectedDatabaseConnection);
            }
        }

        public IMetricsSettings SqlRaceMetricsSettings => sqlRaceMetricsSettings;

        public IMetricsSettings RecordersMetricsSettings => recordersMetricsSettings;
        
        public IExternalMetricsSettings ExternalMetricsSettings => externalMetricsSettings;

        public IPrometheusMetricsSettings PrometheusMetricsSettings => prometheusMetricsSettings;

        public bool MetricsEnabled
        {
            // Computed on every read, so it has no backing field and raises no change notification
            // of its own.
            get => externalMetricsSettings.Enabled || sqlRaceMetricsSettings.Enabled;
        }

        /// <summary>
        /// Passes a null endpoint when the address or port does not parse, and a null connection
        /// string when no connection is selected.
        /// </summary>
        public PRIDETIX.SqlRace.Common.ConfigurationStore.MetricsSettings GetSettings() => new (sqlRaceMetricsSettings.Enabled,
                                     recordersMetricsSettings.Enabled,
                                     externalMetricsSettings.Enabled,
                                     GetIpEndPoint(externalMetricsSettings.IpAddress, externalMetricsSettings.Port),
                                     selectedDatabaseConnection?.GetConnectionString(),
                                     prometheusMetricsSettings.Enabled,
                                     prometheusMetricsSettings.Port);

        private IPEndPoint GetIpEndPoint(string serverIpAddress, string portNumber)
        {
            if (!string.IsNullOrEmpty(serverIpAddress) && (!string.IsNullOrEmpty(portNumber)))
            {
                if (IPAddress.TryParse(serverIpAddress, out var ipAddress))
                {
                    if (int.TryParse(portNumber, out var port) && port > 0)
                    {
                        return new IPEndPoint(ipAddress, port);
                    }
                }
            }
            return null;
        }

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
                // Saves the identifier before clearing the selection, so the selection can be
                // restored once the connection reappears in the rebuilt list.
                selectedDatabaseConnectionIdentifier = SelectedDatabaseConnection.Identifier;
                SelectedDatabaseConnection = null;
            }

            DatabaseConnections.Clear();
            // A new subscription is added on every refresh, and the identifier check in the
            // handler absorbs the repeated calls this can cause.
            connectionService.GetValidDatabaseConnectionCompleted += GetValidDatabaseConnectionCompleted;
            // Results come back through the completed event, one connection per call.
            connectionService.GetValidDatabaseConnectionsAsync();
        }

        private void GetValidDatabaseConnectionCompleted(object sender, DatabaseConnectionArgs e)
        {
            // Skips connections already in the list by identifier. A connection reported more than
            // once, or delivered to more than one subscription, is therefore added only once.
            if (DatabaseConnections.FirstOrDefault(x => x.Identifier == e.Connection.Identifier) == null)
            {
                // Invoke blocks until UpdateConnectionsList has run on the captured dispatcher at
                // input priority, so the next duplicate check already sees the added item.
                dispatcher.Invoke(DispatcherPriority.Input, new System.Action<DatabaseConnection>(UpdateConnectionsList), e.Connection);
            }
        }

        private void UpdateConnectionsList(DatabaseConnection databaseConnection)
        {
            DatabaseConnections.Add(databaseConnection);
            // Restores the selection saved at refresh time. If that connection is not reported
            // again, the selection stays null.
            if (databaseConnection.Identifier == selectedDatabaseConnectionIdentifier)
            {
                SelectedDatabaseConnection = databaseConnection;
            }
        }
    }
}
