using System;
using System.Windows.Forms;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// A database connection.
    /// </summary>
    public class DatabaseConnection : ConnectionBase
    {
        //Server name
        private string serverName;
        //Database name
        private string databaseName;
        //Service broker name end-point
        private string serviceBrokerNameEndPointName;
        // Service broker port
        private string serviceBrokerPort;
        // Service broker timeout
        private string serviceBrokerTimeout;
        //Security (integrated = current logged in user account / SQL Sever = login)
        private SecurityMode security;
        //User name for database connection
        private string userName;
        //Password for database connection
        private string password;
        //True if this is requester
        private bool requesterDb;
        //True if this is master
        private bool masterDb;

        /// <summary>
        /// Ctor - for internal use only.
        /// </summary>
        internal DatabaseConnection(string serverName, string databaseName, string friendlyName, SecurityMode securityMode, string userName,
                                    string password, string serviceBrokerNameEndPointName, string serviceBrokerPort, string serviceBrokerTimeout,
                                    bool requesterDb, bool masterDb)
            : base(friendlyName)
        {
            // Fields are set through the properties so the identifier change is raised; security,
            // login and broker settings raise nothing.
            ServerName = serverName;
            DatabaseName = databaseName;
            FriendlyName = friendlyName;
            security = securityMode;
            this.userName = userName;
            this.password = password;

            this.serviceBrokerNameEndPointName = serviceBrokerNameEndPointName;
            this.serviceBrokerPort = serviceBrokerPort;
            this.serviceBrokerTimeout = serviceBrokerTimeout;

            this.requesterDb = requesterDb;
            this.masterDb = masterDb;
        }

        /// <summary>
        /// The identifier - user-defined or system-generated.
        /// </summary>
        public override string Identifier
        {
            // A null FriendlyName differs from string.Empty, so it is returned as is rather than
            // falling back to the server-based name.
            get { return FriendlyName != string.Empty ? FriendlyName : NonFriendlyIdentifier; }
        }

        /// <summary>
        /// True if this is requester database
        /// </summary>
        public bool RequesterDataBase
        {
            get { return requesterDb; }
            set
            {
                requesterDb = value;
                // Raises "Local" rather than "RequesterDataBase", so listeners bound to this
                // property name will not see the change.
                NotifyPropertyChanged("Local");
            }
        }

        /// <summary>
        /// True if this is master database
        /// </summary>
        public bool MasterDataBase
        {
            get { return masterDb; }
            set
            {
                masterDb = value;
                // Raises "Remote" rather than "MasterDataBase", so listeners must listen for that
                // name.
                NotifyPropertyChanged("Remote");
            }
        }

        /// <summary>
        /// The non friendly identifier (i.e. system-generated)
        /// </summary>
        public override string NonFriendlyIdentifier
        {
            get
            {
                // With no database name the identifier is the server alone, e.g. "SRV01";
                // otherwise "SRV01\Race" for server SRV01 and database Race.
                if (String.IsNullOrEmpty(databaseName))
                    return serverName;

                return serverName + "\\" + databaseName;
            }
        }

        /// <summary>
        /// The database name.
        /// </summary>
        public string DatabaseName
        {
            get { return databaseName; }
            private set
            {
                databaseName = value;
                // The identifier is derived from the database name, so a change here must refresh
                // anything showing it.
                NotifyPropertyChanged("Identifier");
            }
        }

        /// <summary>
        /// Gets the server name
        /// </summary>
        internal string ServerName
        {
            get { return serverName; }
            private set
            {
                serverName = value;
                // The identifier is derived from the server name, so a change here must refresh
                // anything showing it.
                NotifyPropertyChanged("Identifier");
            }
        }

        /// <summary>
        /// Gets the security mode (integraded or SQL Server)
        /// </summary>
        internal SecurityMode Security
        {
            get { return security; }
        }

        /// <summary>
        /// Gets the user name
        /// </summary>
        internal string UserName
        {
            get { return userName; }
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        internal string Password
        {
            get { return password; }
        }

        /// <summary>
        /// Gets the service broker name end-point
        /// </summary>
        internal string ServiceBrokerNameEndPointName
        {
            get { return serviceBrokerNameEndPointName; }
        }

        /// <summary>
        /// Gets the service broker port
        /// </summary>
        internal string ServiceBrokerPort
        {
            get { return serviceBrokerPort; }
        }

        /// <summary>
        /// Gets the service broker timeout
        /// </summary>
        internal string ServiceBrokerTimeout
        {
            get { return serviceBrokerTimeout; }
        }

        /// <summary>
        ///True if this database is part of a Data Distribution chain - local or remote
        /// </summary>
        internal bool IsBoundToDataDistribution
        {
            // A database that is either requester or master counts as bound; both flags false
            // means it is outside the chain.
            get { return requesterDb || masterDb; }
        }

        /// <summary>
        /// Gets the connection information
        /// </summary>
        public override ConnectionInformationBase GetConnectionInformation()
        {
            // Connection information always carries the database in its connection string.
            return new DatabaseConnectionInformation(GetConnectionString(true));
        }

        /// <summary>
        /// Gets the connection string (including database)
        /// </summary>
        public override string GetConnectionString()
        {
            return ConnectionStringParser.BuildDatabaseConnectionString(serverName, databaseName, security, userName, password);
        }

        /// <summary>
        /// Gets the connection string, with or without the database
        /// </summary>

        public string GetConnectionString(bool includeDatabase)
        {
            // The overload without a database still keeps server, security mode and login.
            return includeDatabase
                       ? ConnectionStringParser.BuildDatabaseConnectionString(serverName, databaseName, security, userName,
                                                                              password)
                       : ConnectionStringParser.BuildDatabaseConnectionString(serverName, security, userName, password);
        }

        /// <summary>
        /// Updates connection information. This will force the activation of the connection.
        /// </summary>
        internal void Update(string serverName, string databaseName, string friendlyName, SecurityMode securityMode, string userName, string password, string serviceBrokerNameEndPointName, string serviceBrokerPort, string serviceBrokerTimeout)
        {
            // Assignments must finish before the test below, which works on the new values.
            ServerName = serverName;
            DatabaseName = databaseName;
            FriendlyName = friendlyName;
            // Security, login and broker settings are set straight into fields and raise no change
            // notification.
            security = securityMode;
            this.userName = userName;
            this.password = password;

            // The requester and master flags are not part of an update and keep their values.
            this.serviceBrokerNameEndPointName = serviceBrokerNameEndPointName;
            this.serviceBrokerPort = serviceBrokerPort;
            this.serviceBrokerTimeout = serviceBrokerTimeout;

            // Runs on every update, even when no value changed, so editing an entry always retests
            // it.
            TestConnection();
        }
    }
}
