using System;
using System.Diagnostics.CodeAnalysis;
using SELNEVO.Core;
using SELNEVO.FFC.Configuration.Format;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Entry point for configuration set work against a store. Every public operation resolves a
    /// connection context through the service locator first, so the store behind the connection
    /// information decides which repository handles the call. SessionId is passed to the repository
    /// on existence checks and on insert, so one manager instance binds all its commits to a single
    /// session id.
    /// </summary>
    public class ConfigurationSetManager : IConfigurationSetManager
    {
        /// <summary>
        /// The unique identifier of the session context under which the configuration set manager operates in.
        /// A value of 0 indicates no session context is provided.
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        /// Creates a new instance of object of type ConfigurationSetManager.
        /// </summary>
        /// <returns>The new instance of ConfigurationSetManager.</returns>
        /// <remarks>Use the constructor directly instead.</remarks>
        [Obsolete("Use constructor directly")]
        public static ConfigurationSetManager CreateConfigurationSetManager()
        {
            return new ConfigurationSetManager();
        }

        /// <summary>
        /// ONLY FOR USE BY RECORDERS.
        /// Indicates whether fast configuration is supported for the target database.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <returns>true, if fast configuration is supported; otherwise false.</returns>
        public bool SupportsFastConfiguration(ConnectionInformationBase connectionInformation)
        {
            // Context throws ArgumentNullException for null connection information before any
            // repository lookup, so every fast configuration call fails the same way on a missing
            // connection.
            var context = Context(connectionInformation);
            return Repository(context).SupportsFastConfiguration;
        }

        /// <summary>
        /// ONLY FOR USE BY RECORDERS.
        /// Adds a fast configuration set to the target database.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e. name) of the configuration set to be added.</param>
        /// <param name="description">The description of the configuration set to be added.</param>
        /// <param name="ownerId">The application-specific identifier to associate with the configuration set.</param>
        /// <param name="fastConfigAttributes">The unencoded descriptive information for the archive that provides the fast configuration data.</param>
        /// <param name="fastConfigData">The raw bytes of the fast configuration archive.</param>
        /// <returns>The primary identifier (i.e. id) of the configuration set that has been added. If a config set already exists 
        /// on the target database with the same identifier and its fast config data matches that provided, the existing config set
        /// primary identifier is returned. Otherwise null is returned.</returns>
        /// <exception cref="ArgumentNullException">When identifier is null.</exception>
        /// <exception cref="ArgumentNullException">When fastConfigAttributes is null.</exception>
        /// <exception cref="ArgumentNullException">When fastConfigData is null.</exception>
        /// <exception cref="ConfigurationSetMismatchException">When a config set already exists on the target database 
        /// with the same identifier but its fast config data does not match that provided.</exception>
        /// <remarks>
        /// If a config set already exists on the target database with the same underlying identifier and its fast config data 
        /// matches that provided, then the existing config set primary identifier is returned.
        /// </remarks>
        public int AddFastConfigurationSet(
            ConnectionInformationBase connectionInformation,
            string identifier,
            string description,
            uint ownerId,
            FastConfigurationSetAttributes fastConfigAttributes,
            byte[] fastConfigData,
            out bool created)
        {
            if (identifier == null)
                throw new ArgumentNullException("identifier");
            if (fastConfigAttributes == null)
                throw new ArgumentNullException("fastConfigAttributes");
            if (fastConfigData == null)
                throw new ArgumentNullException("fastConfigData");

            // Arguments are checked before the connection context is opened, so bad input never
            // opens or caches a context.
            var context = Context(connectionInformation);
            // The schema version of the target database goes to the repository with the set, so
            // the stored record reflects the database it was written to.
            var databaseSchemaVersion = context.DatabaseVersion;
            return Repository(context).AddFastConfigurationSet(identifier, description, ownerId, databaseSchemaVersion, fastConfigAttributes, fastConfigData, out created);
        }

        /// <summary>
        /// ONLY FOR USE BY RECORDERS.
        /// Adds a fast configuration into the database for a fast configuration set. This must be used with a fast configuration set created by
        /// the AddFastConfigurationSet method, with the configuration set's informational attributes referencing the fast configuration by its hash.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="hash">The fast configuration hash.</param>
        /// <param name="flags">The fast configuration flags.</param>
        /// <param name="fastConfigData">The raw bytes of the fast configuration archive.</param>
        /// <exception cref="ArgumentNullException">When hash is null.</exception>
        /// <exception cref="ArgumentNullException">When fastConfigData is null.</exception>
        /// <exception cref="DuplicateFastConfigurationException">When the provided data don't match the existing fast configuration.</exception>
        public void AddFastConfiguration(
            ConnectionInformationBase connectionInformation,
            string hash,
            FastConfigFlags flags,
            byte[] fastConfigData)
        {
            if (hash == null)
                throw new ArgumentNullException("hash");
            if (fastConfigData == null)
                throw new ArgumentNullException("fastConfigData");

            var context = Context(connectionInformation);
            Repository(context).AddFastConfiguration(hash, flags, fastConfigData);
        }

        /// <summary>
        /// ONLY FOR USE BY RECORDERS, PLAYERS, APPLICATIONS.
        /// Obtains the raw bytes of a fast configuration archive.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the source database.</param>
        /// <param name="hash">The fast configuration hash.</param>
        /// <returns>The raw bytes of a fast configuration archive, or null if there is no configuration with the provided hash.</returns>
        public byte[] GetFastConfiguration(ConnectionInformationBase connectionInformation, string hash)
        {
            if (hash == null)
                throw new ArgumentNullException("hash");
            var context = Context(connectionInformation);
            return Repository(context).GetFastConfiguration(hash);
        }

        /// <summary>
        /// ONLY FOR USE BY RECORDERS, PLAYERS, APPLICATIONS.
        /// Returns a flag indicating whether a configuration set exists.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e. name) of the configuration set.</param>
        /// <param name="fastConfigAttributes">On return, the unencoded descriptive information for the archive that provides the fast configuration data. Only valid if return value is true</param>
        /// <returns>true if the configuration set exists; otherwise false.</returns>
        /// <exception cref="ArgumentException">identifier is null or empty.</exception>
        public bool Exists(ConnectionInformationBase connectionInformation, string identifier, out FastConfigurationSetAttributes fastConfigAttributes)
        {
            // An empty identifier is rejected here too, not only null, matching the other
            // identifier checks in this class.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", "identifier");
            }

            var context = Context(connectionInformation);
            return Repository(context).Exists(identifier, out fastConfigAttributes);
        }

        /// <summary>
        /// ONLY FOR USE BY RECORDERS.
        /// Upgrades an existing, well-known configuration set to a fast configuration set.
        /// The original PFC database structures are all removed.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="configurationSetId">The configuration set id.</param>
        /// <param name="fastConfigurationHash">The fast configuration hash for the given configuration set.</param>
        /// <exception cref="ArgumentNullException">fastConfigurationHash is null</exception>
        public void UpgradeConfigurationSet(ConnectionInformationBase connectionInformation, int configurationSetId, string fastConfigurationHash)
        {
            if (fastConfigurationHash == null)
                throw new ArgumentNullException("fastConfigurationHash");

            var context = Context(connectionInformation);
            Repository(context).UpgradeConfigurationSet(configurationSetId, fastConfigurationHash);
        }

        /// <summary>
        /// Shared by the recorder-only methods. The public Create, Delete and Exists overloads
        /// resolve the context inline instead and skip this null check.
        /// </summary>
        private static ConnectionContextBase Context(ConnectionInformationBase connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            return ServiceLocator.GetConnectionManager(connection).GetConnectionContext(connection);
        }

        private static IConfigurationSetManagerRepository Repository(ConnectionContextBase context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            return ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(context);
        }

        /// <summary>
        /// Creates a new not persisted configuration set instance.
        /// </summary>
        /// <param name="connectionString">The connection string to the database to commit the config set to.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be created.</param>
        /// <param name="description">The description of the configuration set to be created.</param>
        /// <param name="commitToDatabase">Specify true for the config set to self insert into the repository upon Commit.</param>
        /// <param name="transient">DEPRECATED - set to true and has no effect.</param>
        /// <returns>The created configuration set.</returns>
        /// <seealso cref="PRIDETIX.SqlRace.Domain.ConfigurationSet.Commit()"/>
        public ConfigurationSet Create(string connectionString, string identifier, string description, bool commitToDatabase = true, bool transient = false)
        {
            // A fresh session key is made per call, so two calls with the same identifier give two
            // distinct in-memory sets. Only the database commit detects the duplicate.
            return Create(SessionKey.NewKey(), connectionString, identifier, description, commitToDatabase, transient);
        }

        /// <summary>
        /// Creates a new not persisted configuration set instance.
        /// </summary>
        /// <param name="key">The configuration set session key.</param>
        /// <param name="connectionString">The connection string to the database to commit the config set to (optional)</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be created.</param>
        /// <param name="description">The description of the configuration set to be created.</param>
        /// <param name="commitToDatabase">Specify true for the config set to self insert into the repository upon Commit.</param>
        /// <param name="transient">DEPRECATED - set to true and has no effect.</param>
        /// <returns>The created configuration set.</returns>
        /// <seealso cref="PRIDETIX.SqlRace.Domain.ConfigurationSet.Commit()"/>
        public ConfigurationSet Create(SessionKey key, string connectionString, string identifier, string description, bool commitToDatabase = true, bool transient = false)
        {
            ConnectionInformationBase connectionInformation = null;

            // The connection string is parsed only when the set will be committed. With
            // commitToDatabase false, a null or malformed string is accepted and never read.
            if (commitToDatabase)
            {
                connectionInformation = ConnectionStringParser.GetConnectionInformation(connectionString);
            }

            return Create(key, connectionInformation, identifier, description, commitToDatabase, transient);
        }

        /// <summary>
        /// Creates a new not persisted configuration set instance.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be created.</param>
        /// <param name="description">The description of the configuration set to be created.</param>
        /// <param name="commitToDatabase">Specify true for the config set to self insert into the repository upon Commit.</param>
        /// <param name="transient">DEPRECATED - set to true and has no effect.</param>
        /// <returns>The created configuration set.</returns>
        /// <seealso cref="PRIDETIX.SqlRace.Domain.ConfigurationSet.Commit()"/>
        public ConfigurationSet Create(ConnectionInformationBase connectionInformation, string identifier, string description, bool commitToDatabase = true, bool transient = false)
        {
            return Create(SessionKey.NewKey(), connectionInformation, identifier, description, commitToDatabase, transient);
        }

        /// <summary>
        /// Creates a new not persisted configuration set instance.
        /// </summary>
        /// <param name="key">The configuration set session key.</param>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be created.</param>
        /// <param name="description">The description of the configuration set to be created.</param>
        /// <param name="commitToDatabase">Specify true for the config set to self insert into the repository upon Commit.</param>
        /// <param name="transient">DEPRECATED - set to true and has no effect.</param>
        /// <returns>The created configuration set.</returns>
        /// <seealso cref="PRIDETIX.SqlRace.Domain.ConfigurationSet.Commit()"/>
        public ConfigurationSet Create(SessionKey key, ConnectionInformationBase connectionInformation, string identifier, string description, bool commitToDatabase = true, bool transient = false)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(identifier));
            }

            ConnectionContextBase connectionContext = null;

            // With no commit, the context stays null and CreateInternal records an empty database
            // version for the set.
            if (commitToDatabase)
            {
                connectionContext = ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);
            }

            return CreateInternal(key: key,
                connectionContext: connectionContext,
                configSetIdentifier: identifier,
                description: description,
                commitToDatabase: commitToDatabase,
                transient: transient);
        }

        /// <summary>
        /// Creates a new persisted configuration set instance.
        /// </summary>
        /// <param name="connectionString">The connection string to the database to commit the config set to.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be created.</param>
        /// <param name="commitToDatabase">Specify true for the config set to self insert into the repository upon Commit.</param>
        /// <returns>The created configuration set.</returns>
        /// <seealso cref="PRIDETIX.SqlRace.Domain.ConfigurationSet.Commit()"/>
        public ConfigurationSet Create(string connectionString, string identifier, bool commitToDatabase = true)
        {
            ConnectionInformationBase connectionInformation = null;

            if (commitToDatabase)
            {
                connectionInformation = ConnectionStringParser.GetConnectionInformation(connectionString);
            }

            return Create(connectionInformation: connectionInformation, identifier: identifier, commitToDatabase: commitToDatabase);
        }

        /// <summary>
        /// Creates a new persisted configuration set instance.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be created.</param>
        /// <param name="commitToDatabase">Specify true for the config set to self insert into the repository upon Commit.</param>
        /// <returns>The created configuration set.</returns>
        /// <seealso cref="PRIDETIX.SqlRace.Domain.ConfigurationSet.Commit()"/>
        public ConfigurationSet Create(ConnectionInformationBase connectionInformation, string identifier, bool commitToDatabase = true)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(identifier));
            }

            // This overload always gives the set an empty description, not null.
            return Create(key: SessionKey.NewKey(), connectionInformation: connectionInformation, identifier: identifier, description: string.Empty, commitToDatabase: commitToDatabase);
        }

        /// <summary>
        /// Deletes the configuration set with the specified identifier from the database.
        /// </summary>
        /// <param name="connectionString">The connection string to the database to delete the config set from.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be deleted.</param>
        /// <exception cref="ArgumentException">identifier is null or empty.</exception>
        /// <exception cref="Exception">identifier given does not refer to an existing configuration set.</exception>
        public void Delete(string connectionString, string identifier)
        {
            var connectionInformation = ConnectionStringParser.GetConnectionInformation(connectionString);
            Delete(connectionInformation, identifier);
        }

        /// <summary>
        /// Deletes the configuration set with the specified identifier from the database.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set to be deleted.</param>
        /// <exception cref="ArgumentException">identifier is null or empty.</exception>
        /// <exception cref="Exception">identifier given does not refer to an existing configuration set.</exception>
        public void Delete(ConnectionInformationBase connectionInformation, string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(identifier));
            }

            // Needs a connection context namely to enforce support for configuration sets. Open context so it can be cached
            var context = ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);

            // Checked after the context is opened and before the repository call, so a store
            // without configuration set support throws before anything is deleted.
            CompatibilityChecker.ValidateSupportForUsingConfigSet(context);

            ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(context).Delete(identifier);
        }

        /// <summary>
        /// Returns a flag indicating whether a configuration set exists.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="identifier">The identifier (i.e.name) of the configuration set.</param>
        /// <returns>true if the configuration set exists; otherwise false.</returns>
        /// <exception cref="ArgumentException">identifier is null or empty.</exception>
        public bool Exists(ConnectionInformationBase connectionInformation, string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(identifier));
            }
            var context = ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);
            int configId;
            // Only the Exists flag counts here. If the lookup threw, the private Exists logged it
            // and returned Unknown, so a failed lookup reads as false, not as an error.
            return Exists(context, identifier, out configId).HasFlag(ConfigurationSetState.Exists);
        }

        /// <summary>
        /// Deletes orphan parameter definitions and units i.e. those that are not referenced by configuration set data.
        /// Use this method to cleanup orphan definitions left from deleting a configuration set directly or indirectly 
        /// by association with deleting a session.
        /// </summary>
        /// <param name="connectionString">The connection string to purge the configuration data from.</param>
        /// <returns>The number of config data records purged. If there are multiple config data sets these are
        /// grouped, i.e. the number of records for the same definition cannot be determined.</returns>
        public int Purge(string connectionString)
        {
            var connectionInformation = ConnectionStringParser.GetConnectionInformation(connectionString);
            
            var context = ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);
            // Purge has no identifier, so this support check is its only guard before the
            // repository removes the orphan records.
            CompatibilityChecker.ValidateSupportForUsingConfigSet(context);

            return ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(context).Purge();
        }

        /// <summary>
        /// Runs as the persist callback set up in CreateInternal. It inserts only when the lookup
        /// reports no database record. Any other state, including Unknown after a failed lookup,
        /// throws ConfigurationSetAlreadyExistsException without inserting.
        /// </summary>
        internal void Commit(ConfigurationSet configurationSet, ConnectionContextBase connectionContext, ParameterChannelGroupMapper mapper = null)
        {
            int configId;

            if (Exists(connectionContext, configurationSet.Identifier, out configId).HasFlag(ConfigurationSetState.NoDatabaseRecord))
            {
                //config doesnt exist in db at that point
                try
                {
                    // Between the existence check and the insert, another writer can add the same
                    // identifier, so an insert failure is looked up again before it is classified.
                    var repo = ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(connectionContext);

                    // If a mapper is supplied, it already has pending mapping changes.
                    mapper = mapper ?? new ParameterChannelGroupMapper(configurationSet.Parameters);

                    // The mapper's new channel and group mappings are written together with the
                    // set, so a caller-supplied mapper must already hold every pending mapping
                    // change.
                    repo.AddConfiguration(configurationSet, mapper.NewChannelMappings, mapper.NewGroupMappings, this.SessionId);
                }
                catch (Exception ex)
                {

                    //perhaps another config set was created in the database at the same time
                    //check before error is logged
                    int configIdAgain;
                    // A second lookup that finds the set means a concurrent insert beat this one.
                    // That case is reported as already-exists at warning level, not as a save
                    // failure.
                    if (Exists(connectionContext, configurationSet.Identifier, out configIdAgain).HasFlag(ConfigurationSetState.Exists))
                    {
                        //if so throw specific exception and dont log on error level
                        var existingConfigException = new ConfigurationSetAlreadyExistsException(configurationSet.Identifier, ex);
                        Log.Warn($"RACE_0001 Commit of a ConfigurationSet {configurationSet.Identifier} failed as it already exists in database with id {configIdAgain}");
                        throw existingConfigException;
                    }
                    else
                    {
                        //otherwise create an error backtrace in log
                        Log.Error(ex, $"RACE_0002 Commit of ConfigurationSet {configurationSet} failed");
                        // The original exception stays as the inner exception, so the database
                        // error can still be seen by the caller.
                        throw new SaveConfigurationSetException(configurationSet.Identifier, ex);
                    }
                }
            }
            else
            {
                // The exception is built only so the debug log captures the caller's stack. The
                // skip is still thrown to the caller, not swallowed.
                var exception = new ConfigurationSetAlreadyExistsException(configurationSet.Identifier);
                Log.Debug(exception, "IGNORE. Commit update stack trace");
                Log.Warn($"Commit of a ConfigurationSet {configurationSet.Identifier} skipped as the config set already exists in database");
                throw exception;
            }

        }

        /// <summary>
        /// Finds a ConfigurationSet by its unique identifier.
        /// </summary>
        /// <param name="connectionInformation">The connection information for the target database.</param>
        /// <param name="configSetIdentifier">The unique identifier of the ConfigurationSet to find.</param>
        /// <returns>The ConfigurationSet that matches the identifier; null - if no such ConfigurationSet exists.</returns>
        internal ConfigurationSet FindByIdentifier(ConnectionInformationBase connectionInformation, string configSetIdentifier)
        {
            var context = ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);

            ConfigurationSet configurationSet = ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(context).FindByIdentifier(configSetIdentifier);

            // Sets loaded from the database have their channel offset reset to 0. A null result
            // (not found) is returned as-is.
            configurationSet?.ApplyChannelOffset(0);

            return configurationSet;
        }

        internal ConfigurationSet FindById(ConnectionInformationBase connectionInformation, int configSetId)
        {
            var context = ServiceLocator.GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);

            ConfigurationSet configurationSet = ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(context).FindById(configSetId);

            configurationSet?.ApplyChannelOffset(0);

            return configurationSet;
        }

        private ConfigurationSet CreateInternal(
            SessionKey key,
            ConnectionContextBase connectionContext,
            string configSetIdentifier,
            string description,
            bool commitToDatabase,
            bool transient = false)
        {
            // A set created without a context, because it is not committed, gets an empty string
            // as its database version rather than null.
            string databaseVersion = connectionContext != null ? connectionContext.DatabaseVersion : string.Empty;

            // The null passed here and the true flag are fixed for every set built by this
            // manager.
            var config = new ConfigurationSet(key, configSetIdentifier, description, true, databaseVersion, null, transient);

            if (commitToDatabase)
            {
                // The lambda captures this manager and its context, so a later Commit uses this
                // manager's SessionId and the store chosen at creation time.
                config.ConfigSetPersistFunc = (x, y) => Commit(x, connectionContext, y);
            }

            return config;
        }

        /// <summary>
        /// Failures from the repository are logged and swallowed. The caller then gets Unknown and
        /// configId -1, so callers must test the specific flag they need.
        /// </summary>
        private ConfigurationSetState Exists(ConnectionContextBase connectionContext, string identifier, out int configId)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentException("Configuration set identifier cannot be null or empty.", nameof(identifier));
            }

            var result = ConfigurationSetState.Unknown;
            var configSetId = -1;
            try
            {
                result = ServiceLocator.GetInstance<IConfigurationSetManagerRepository>(connectionContext).Exists(identifier, this.SessionId, out configSetId);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
            configId = configSetId;
            return result;
        }
    }

    /// <summary>
    /// Base for connections shown in a UI. Property changes are raised through
    /// INotifyPropertyChanged, and each setter raises only when the value actually changes.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public abstract class ConnectionBase : System.ComponentModel.INotifyPropertyChanged, Interfaces.IDatabaseConnection
    {
        private bool filestreamTested;
        private string friendlyName;
        private Enumerators.ConnectionStatus connectionStatus;
        private string connectionStatusMessage;

        /// <summary>
        /// Clears both flags so the next TestFilestreamAccess probes the store again, including
        /// after a failure was recorded.
        /// </summary>
        internal void ResetFilestreamTest()
        {
            FilestreamAccessFailed = false;
            filestreamTested = false;
        }

        protected ConnectionBase(string friendlyName)
        {
            this.friendlyName = friendlyName;
            connectionStatus = Enumerators.ConnectionStatus.Empty;
        }

        public abstract string NonFriendlyIdentifier { get; }

        public abstract string Identifier { get; }

        public abstract ConnectionInformationBase GetConnectionInformation();

        public abstract string GetConnectionString();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private bool FilestreamAccessFailed { get; set; }

        public string FriendlyName
        {
            get
            {
                // An unset or empty friendly name falls back to the abstract non-friendly
                // identifier, so FriendlyName never returns empty unless that identifier does.
                return !string.IsNullOrEmpty(friendlyName) ? friendlyName : NonFriendlyIdentifier;
            }
            protected set
            {
                if (friendlyName == value) return;

                friendlyName = value;
                // The event reports the Identifier property name, not FriendlyName. Listeners
                // bound to Identifier refresh when the friendly name changes.
                NotifyPropertyChanged(nameof(Identifier));
            }
        }

        public Enumerators.ConnectionStatus ConnectionStatus
        {
            get
            {
                return connectionStatus;
            }
            protected set
            {
                if (connectionStatus == value) return;

                connectionStatus = value;
                // The event reports "Connection", not the property name. Listeners must subscribe
                // to that name to see status changes.
                NotifyPropertyChanged("Connection");
            }
        }

        public string ConnectionStatusMessage
        {
            get
            {
                return connectionStatusMessage;
            }
            protected set
            {
                if (connectionStatusMessage == value) return;

                connectionStatusMessage = value;
                NotifyPropertyChanged(nameof(ConnectionStatusMessage));
            }
        }

        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Resets status to Empty before probing, so listeners see a transition even if the final
        /// status equals the previous one.
        /// </summary>
        public Enumerators.ConnectionStatus TestConnection()
        {
            var session = SessionManager.CreateSessionManager();

            ConnectionStatusMessage = "Querying connection ...";
            ConnectionStatus = Enumerators.ConnectionStatus.Empty;

            var connectionInformation = GetConnectionInformation();

            if (session.IsAvailable(connectionInformation))
            {
                string connectionString = string.Empty;
                string rootPath = string.Empty;

                // Only a DatabaseConnection supplies a connection string and root path. For any
                // other subtype, the file-storage test runs with empty strings.
                var databaseConnection = this as DatabaseConnection;

                if (databaseConnection != null)
                {
                    connectionString = databaseConnection.GetConnectionString();
                    rootPath = databaseConnection.RootPath;
                }

                // This calls the static manager directly and bypasses the cached
                // TestFilestreamAccess below, so the test reruns on every TestConnection.
                if (Domain.DatabaseConnectionManager.TestFilestreamAccess(connectionString, rootPath, false))
                {
                    ConnectionStatusMessage = "Connection established";
                    ConnectionStatus = Enumerators.ConnectionStatus.Valid;
                }
                else
                {
                    ConnectionStatusMessage = "Filestream access failed - view log file for errors";
                    ConnectionStatus = Enumerators.ConnectionStatus.Inaccessible;
                }
            }
            else
            {
                ConnectionStatusMessage = "Connection failed";
                ConnectionStatus = Enumerators.ConnectionStatus.Invalid;
            }
            return ConnectionStatus;
        }

        /// <summary>
        /// Tests file storage access at most once per connection. A recorded failure always returns
        /// false, and remote connections always return true without testing.
        /// </summary>
        protected virtual bool TestFilestreamAccess(ConnectionInformationBase connectionInformation, string rootPath, bool readOnly)
        {
            if (FilestreamAccessFailed)
            {
                return false;
            }

            if (filestreamTested ||
                connectionInformation.IsRemote)
            {
                return true;
            }

            try
            {
                // The tested flag is set before the call, so the result is never retried.
                // A false result or an exception marks the access as failed.
                this.filestreamTested = true;
                var accessible = Domain.DatabaseConnectionManager.TestFilestreamAccess(connectionInformation.ConnectionString, rootPath, readOnly);
                FilestreamAccessFailed = !accessible;
                return accessible;
            }
            catch (Exception ex)
            {
                FilestreamAccessFailed = true;
                this.filestreamTested = true;
                Log.Error(ex, "ConnectionBase: failed testing filestream for connection string [{0}] with error:", connectionInformation.ConnectionString);
                return false;
            }
        }
    }

    public abstract class ConnectionContextBase
    {
        /// <summary>
        /// Context shared by repositories. DataPersistence is derived from DbEngine: None means
        /// transient, and any other engine means persistent.
        /// </summary>
        private bool usesLocalFunctionChannels = false;

        public abstract string DataSource { get; }

        public abstract DbEngine DbEngine { get; }

        public abstract string ConnectionString { get; }

        public abstract string DatabaseVersion { get; }

        internal bool IsReadonly { get; set; }

        internal DataPersistence DataPersistence
        {
            get { return this.DbEngine == DbEngine.None ? DataPersistence.Transient : DataPersistence.Persistent; }
        }

        internal bool IsRemote { get; set; }

        public abstract string RemoteIpAddress { get; }

        public abstract int PortNumber { get; }

        /// <summary>
        /// Local function channels are always used for remote connection contexts.
        /// </summary>
        internal bool UsesLocalFunctionChannels
        {
            get
            {
                // Remote contexts always report true, whatever value was set.
                return usesLocalFunctionChannels || IsRemote;
            }
            set
            {
                usesLocalFunctionChannels = value;
            }
        }

        public abstract string GetContextKey();
    }

    public abstract class ConnectionInformationBase
    {
        public abstract string ConnectionString { get; }
        public abstract string RemoteIpAddress { get;  }
        public abstract int PortNumber { get;  }
        private string ExceptionMessage = "Error";

        /// <summary>
        /// Each property is read in its own try, so a subclass that throws for one property still
        /// gives a full string. The failing part shows as "Error".
        /// </summary>
        public override string ToString()
        {
            var connectionStringDisplay = string.Empty;
            var remoteIpAddressDisplay = string.Empty;
            var portNumberDisplay = string.Empty;
            
            try
            {
                connectionStringDisplay = ConnectionString;
            }
            catch
            {
                connectionStringDisplay = ExceptionMessage;
            }

            try
            {
                remoteIpAddressDisplay = RemoteIpAddress;
            }
            catch
            {
                remoteIpAddressDisplay = ExceptionMessage;
            }

            try
            {
                portNumberDisplay = PortNumber.ToString();
            }
            catch
            {
                portNumberDisplay = ExceptionMessage;
            }

            return $"ConnectionString: {connectionStringDisplay}, RemoteIpAddress: {remoteIpAddressDisplay}, PortNumber: {portNumberDisplay}, IsRemote: {IsRemote}";
        }

        internal DbEngine DbEngine { get; set; }

        internal DataPersistence DataPersistence
        {
            get { return this.DbEngine == DbEngine.None ? DataPersistence.Transient : DataPersistence.Persistent; }
        }

        internal bool IsRemote { get; set; }

        public abstract string GetContextKey();
    }
}
