/*
 * Backs a dialog for creating or editing one server connection. It copies a connection's fields
 * into bindable properties, lets the user pick the four credential files through the dialog
 * provider, and on OK writes the properties back onto that same connection object and saves it
 * through the persistence service. The constructor builds the commands and sets the properties
 * before it reads the cached list of saved connections. SaveConnection searches that cached list
 * to decide between replacing an entry and adding one.
 */
using System;
using System.Linq;

namespace ZenteRix.Plugins.TelraVex.Configuration
{
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.TelraVex.Interfaces;
    using Recorder;

    internal class ELBETIAServerConnectionEditorViewModel : ViewModelBase, INASCARServerConnectionEditorViewModel
    {
        private string friendlyName;
        private string server;
        private bool autoRecordEnabled;
        private string credentialsFilePath;
        private string caFilePath;
        private string certFilePath;
        private string keyFilePath;
        /// <summary>
        /// The connection being edited. OK mutates and saves this object, so changes made to the
        /// properties stay off it until OK runs.
        /// </summary>
        private INASCARServerConnection selectedConnection;
        /// <summary>
        /// Snapshot of the saved connections, read in the constructor and refreshed after each
        /// save. It is used only to find an existing entry with the same Identifier.
        /// </summary>
        private System.Collections.Generic.IList<INASCARServerConnection> serverConnections;
        private readonly IDialogProvider dialogProvider;
        private readonly INASCARConnectionPersistenceService persistenceService;

        public ELBETIAServerConnectionEditorViewModel(IDialogProvider dialogProvider,
            INASCARConnectionPersistenceService persistenceService, 
            INASCARServerConnection elbetiaServerConnection)
        {
            this.dialogProvider = dialogProvider;
            this.persistenceService = persistenceService;
            InitialiseCommands();
            SetServerConnectionProperties(elbetiaServerConnection);
            serverConnections = this.persistenceService.GetAll();
        }

        public string FriendlyName
        {
            get => friendlyName;
            set
            {
                friendlyName = value;
                // EmptyFieldsPresent has no field of its own, so each setter of a required field
                // raises its change as well, which makes bindings read it again.
                NotifyPropertyChanged(nameof(EmptyFieldsPresent));
                NotifyPropertyChanged(nameof(FriendlyName));
            }
        }

        public string Server
        {
            get => server;
            set
            {
                server = value;
                NotifyPropertyChanged(nameof(EmptyFieldsPresent));
                NotifyPropertyChanged(nameof(Server));
            }
        }

        public bool AutoRecordEnabled
        {
            get => autoRecordEnabled;
            set
            {
                autoRecordEnabled = value;
                // AutoRecordEnabled is not a required field, so unlike the text setters it raises
                // no change for EmptyFieldsPresent.
                NotifyPropertyChanged(nameof(AutoRecordEnabled));
            }
        }

        public string CredentialsFilePath
        {
            get => credentialsFilePath;
            set
            {
                credentialsFilePath = value;
                NotifyPropertyChanged(nameof(EmptyFieldsPresent));
                NotifyPropertyChanged(nameof(CredentialsFilePath));
            }
        }

        public string CAFilePath
        {
            get => caFilePath;
            set
            {
                caFilePath = value;
                NotifyPropertyChanged(nameof(EmptyFieldsPresent));
                NotifyPropertyChanged(nameof(CAFilePath));
            }
        }

        public string KeyFilePath
        {
            get => keyFilePath;
            set
            {
                keyFilePath = value;
                NotifyPropertyChanged(nameof(EmptyFieldsPresent));
                NotifyPropertyChanged(nameof(KeyFilePath));
            }
        }

        public string CertFilePath
        {
            get => certFilePath;
            set
            {
                certFilePath = value;
                NotifyPropertyChanged(nameof(EmptyFieldsPresent));
                NotifyPropertyChanged(nameof(CertFilePath));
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

        /// <summary>
        /// True when any of the four paths, the friendly name or the server is null or empty. It is
        /// recomputed on every read.
        /// </summary>
        public bool EmptyFieldsPresent => CheckForEmptyFields();

        public DelegateCommand SelectCredentialsFilePathCommand { get; private set; }
        public DelegateCommand SelectCAFilePathCommand { get; private set; }
        public DelegateCommand SelectKeyFilePathCommand { get; private set; }
        public DelegateCommand SelectCertFilePathCommand { get; private set; }
        public DelegateCommand OKCommand { get; private set; }

        private void SetServerConnectionProperties(INASCARServerConnection elbetiaServerConnection)
        {
            // A null argument means a new connection. It gets a fresh Guid and empty credentials,
            // so SaveConnection finds no match for it and adds it rather than replacing one.
            if (elbetiaServerConnection == null)
            {
                elbetiaServerConnection = new ELBETIAServerConnection()
                {
                    Identifier = Guid.NewGuid(),
                    Credentials = new ELBETIAServerCredentials()
                };

            }

            SelectedConnection = elbetiaServerConnection;
            // Server and FriendlyName are copied as they are and may be null, while null
            // credential paths become empty strings; CheckForEmptyFields treats null and empty
            // alike. An existing connection must have non-null Credentials, since they are read
            // without a check.
            Server = elbetiaServerConnection.Server;
            FriendlyName = elbetiaServerConnection.FriendlyName;
            CredentialsFilePath = elbetiaServerConnection.Credentials.CredentialsFilePath ?? string.Empty;
            CertFilePath = elbetiaServerConnection.Credentials.CertFilePath ?? string.Empty;
            CAFilePath = elbetiaServerConnection.Credentials.CAFilePath ?? string.Empty;
            KeyFilePath = elbetiaServerConnection.Credentials.KeyFilePath ?? string.Empty;
            AutoRecordEnabled = elbetiaServerConnection.AutoRecordEnabled;
        }

        private void HandleSelectCertFilePath()
        {
            // The current path is passed to the dialog as its starting point. A cancelled dialog
            // gives null or empty, which leaves the path as it was.
            var filePath = dialogProvider.ShowOpenFileDialog(Properties.Resources.AllFilesFilter, CertFilePath);

            if (string.IsNullOrEmpty(filePath))
                return;

            CertFilePath = filePath;
        }

        private void HandleSelectCredentialsFilePath()
        {
            // Only the credentials file uses its own filter; the certificate, CA and key pickers
            // all use the all-files filter.
            var filePath = dialogProvider.ShowOpenFileDialog(Properties.Resources.ELBETIAServerCredentialsFileFilter, CredentialsFilePath);

            if (string.IsNullOrEmpty(filePath))
                return;

            CredentialsFilePath = filePath;
        }

        private void HandleSelectCAFilePath()
        {
            var filePath = dialogProvider.ShowOpenFileDialog(Properties.Resources.AllFilesFilter, CAFilePath);

            if (string.IsNullOrEmpty(filePath))
                return;

            CAFilePath = filePath;
        }

        private void HandleSelectKeyFilePath()
        {
            var filePath = dialogProvider.ShowOpenFileDialog(Properties.Resources.AllFilesFilter, KeyFilePath);

            if (string.IsNullOrEmpty(filePath))
                return;

            KeyFilePath = filePath;
        }

        private void ExecuteOKCommand()
        {
            // Sync must run first because SaveConnection persists the SelectedConnection object
            // itself; without it the stored connection would keep its old values.
            SyncPropertiesWithSelectedConnection();
            SaveConnection(SelectedConnection);
        }

        private void SyncPropertiesWithSelectedConnection()
        {
            // A new credentials object carrying all four current paths replaces the old one,
            // rather than the old one being updated in place.
            SelectedConnection.Credentials = new ELBETIAServerCredentials()
            {
                CertFilePath = CertFilePath,
                CredentialsFilePath = CredentialsFilePath,
                KeyFilePath = KeyFilePath,
                CAFilePath = CAFilePath
            };

            SelectedConnection.FriendlyName = FriendlyName;
            SelectedConnection.Server = Server;
            SelectedConnection.AutoRecordEnabled = AutoRecordEnabled;
        }

        private void SaveConnection(INASCARServerConnection connection)
        {
            // Matching is by Identifier, not by reference. For an edited connection the old saved
            // entry is removed and the updated object added. A new connection's Guid was just
            // made, so nothing matches and it is only added.
            var connectionToRemove = serverConnections.FirstOrDefault(c => c.Identifier == connection.Identifier);

            if (connectionToRemove != null)
            {
                persistenceService.Remove(connectionToRemove);
            }

            persistenceService.Add(connection);
            // Refreshing the snapshot means a second OK in the same dialog finds the entry just
            // added and replaces it instead of adding a duplicate.
            serverConnections = persistenceService.GetAll();
        }

        private void InitialiseCommands()
        {
            SelectCredentialsFilePathCommand = new DelegateCommand(HandleSelectCredentialsFilePath);
            SelectCAFilePathCommand = new DelegateCommand(HandleSelectCAFilePath);
            SelectCertFilePathCommand = new DelegateCommand(HandleSelectCertFilePath);
            SelectKeyFilePathCommand = new DelegateCommand(HandleSelectKeyFilePath);
            OKCommand = new DelegateCommand(ExecuteOKCommand);
        }

        private bool CheckForEmptyFields()
        {
            return  string.IsNullOrEmpty(CredentialsFilePath) ||
                    string.IsNullOrEmpty(CertFilePath) ||
                    string.IsNullOrEmpty(CAFilePath) ||
                    string.IsNullOrEmpty(KeyFilePath) ||
                    string.IsNullOrEmpty(FriendlyName) ||
                    string.IsNullOrEmpty(Server);
        }
    }
}
