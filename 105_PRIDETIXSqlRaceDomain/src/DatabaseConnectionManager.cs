/*
 * Keeps the list of configured SQL Server and SQLite database connections. It loads the list from
 * the newest settings file found under a root folder and always writes it back to the V3 file.
 * Loaded connections without a root path get one from the database, and recorder connections from
 * the SQLite configuration service are appended after the file entries. Connection contexts for
 * persistent connections are built on first request and cached per connection string, while
 * transient ones are created fresh on every call. Static helpers read single keys out of
 * connection strings and probe filestream and folder access by writing and reading test data. One
 * lock, connectionsLock, guards both the list and the settings files, and its timed waits also
 * succeed for a thread that already holds it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Database;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Services;
using System.IO;
using System.Xml;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    public class DatabaseConnectionManager : IConnectionManager
    {
        /// <summary>
        /// Static, so access probes from every manager instance are serialized, not just those
        /// within one instance.
        /// </summary>
        private static readonly object TestConnectionLocker = new object();
        /// <summary>
        /// Folder name appended to a SQLite file's directory to form its default root path.
        /// </summary>
        public const string SqlStreamFolderDefaultName = "Filestreams";
        /// <summary>
        /// Each key regex is matched against one ';'-separated segment. The key must open the
        /// segment after optional spaces, case is ignored, and group 1 takes the text after '=' up
        /// to any ';'. Example: the segment "  Data Source = runs.sqlite" matches DataSourceRegex
        /// and yields "runs.sqlite" after Trim, while "MyData Source=x" does not match because of
        /// the ^ anchor.
        /// </summary>
        private static readonly Regex DbEngineRegex = new Regex(@"^ *dbengine *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex DataSourceRegex = new Regex(@"^ *data source *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex PoolingRegex = new Regex(@"^ *pooling *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex CacheSizeRegex = new Regex(@"^ *cache size *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex Ssn2SyncModeRegex = new Regex(@"^ *ssn2_sync_mode *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex Ssn2JournalModeRegex = new Regex(@"^ *ssn2_journal_mode *=([^;]*).*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Upper bound on waiting for connectionsLock before a settings-file read or save gives up
        /// and logs an error.
        /// </summary>
        private const int AccessConnectionFileLockTimeout = 500; //ms
        /// <summary>
        /// Save target, always the V3 path, so older-format files are read but never rewritten.
        /// </summary>
        private readonly string configurationSettingsFile;
        private readonly string connectionManagerSettingsLocationV0;
        private readonly string connectionManagerSettingsLocationV1;
        private readonly string connectionManagerSettingsLocationV2;
        private readonly string connectionManagerSettingsLocationV3;
        private readonly string settingsFileRoot;
        /// <summary>
        /// Guards the connections list and the settings-file reads and writes. Monitor is
        /// reentrant, so a thread already holding it passes the nested TryEnter calls at once.
        /// </summary>
        private readonly object connectionsLock = new object();
        private List<DatabaseConnection> connections;
        /// <summary>
        /// Cache of connection contexts keyed by the exact connection string and guarded by locker.
        /// Nothing in this class removes entries.
        /// </summary>
        private readonly Dictionary<string, ConnectionContextBase> databaseConnectionLookup = new Dictionary<string, ConnectionContextBase>();
        private readonly ISqliteConfigurationService _sqliteConfigurationService;
        private readonly IRootPathService _rootPathService;
        private readonly object locker = new object();

        /// <summary>
        /// Uses the SQL Race root folder and four fixed settings file names, given from the oldest
        /// format to the newest.
        /// </summary>
        public DatabaseConnectionManager() : this(SqlRaceEnvironmentInfoProvider.Instance.SqlRaceRootFolderPath,
            "ConnectionManager.settings", "ConnectionManager.config", "ConnectionManagerV2.config", "ConnectionManagerV3.config")
        {
        }

        internal DatabaseConnectionManager(string settingsFileRoot, string settingsFileV0,
            string settingsFileV1, string settingsFileV2, string settingsFileV3)
        {
            this.settingsFileRoot = settingsFileRoot;
            connectionManagerSettingsLocationV0 = Path.Combine(settingsFileRoot, settingsFileV0);
            connectionManagerSettingsLocationV1 = Path.Combine(settingsFileRoot, settingsFileV1);
            connectionManagerSettingsLocationV2 = Path.Combine(settingsFileRoot, settingsFileV2);
            connectionManagerSettingsLocationV3 = Path.Combine(settingsFileRoot, settingsFileV3);
            configurationSettingsFile = connectionManagerSettingsLocationV3;
            // Both services must be resolved before the load below, because LoadSqlRaceConnections
            // uses them to fetch root paths and to add recorder connections.
            _sqliteConfigurationService = ServiceLocator.GetInstance<ISqliteConfigurationService>();
            _rootPathService = ServiceLocator.GetInstance<IRootPathService>();
            // The list built here is later replaced by a forced reload or edited in place by
            // UpdateConnectionsList.
            connections = new List<DatabaseConnection>(LoadSqlRaceConnections().Cast<DatabaseConnection>());
        }
        
        public DatabaseConnection GetSqliteSessionIndexingCacheConnection()
        {
            return _sqliteConfigurationService.GetSqliteSessionIndexingCacheConnection();
        }

        /// <summary>
        /// Transient connection information gets a new context on every call and is never cached.
        /// Persistent information is cached per connection string, so only the first request runs
        /// the database queries in GetConnectionContextStatic.
        /// </summary>
        public ConnectionContextBase GetConnectionContext(ConnectionInformationBase connectionInformation)
        {
            if (connectionInformation.DataPersistence == DataPersistence.Transient)
            {
                return new TransientConnectionContext(connectionInformation.ConnectionString);
            }
            else
            {
                lock (locker)
                {                 
                    var connStr = connectionInformation.ConnectionString;
                    ConnectionContextBase connectionContext = null;
                    // A null or empty connection string skips both the lookup and the creation, so
                    // the method returns null for it.
                    if (!string.IsNullOrEmpty(connStr) && !databaseConnectionLookup.TryGetValue(connStr, out connectionContext))
                    {
                        connectionContext = GetConnectionContextStatic(connStr);
                        // The context is built while locker is held, so concurrent first requests
                        // wait instead of querying the database twice. This also holds back
                        // requests for other strings until it finishes.
                        databaseConnectionLookup[connStr] = connectionContext;
                    }

                    return connectionContext;
                }
            }
        }

        /// <summary>
        /// Without a reload this returns the field's list object directly, without locking, so
        /// callers see later in-place changes made by UpdateConnectionsList.
        /// </summary>
        public IEnumerable<DatabaseConnection> GetDatabaseConnections(bool forceReloadFromFile = false)
        {
            if (forceReloadFromFile)
            {
                var rootPathMapper = ServiceLocator.GetInstance<IRootPathFolderMapperInternal>();
                lock (connectionsLock)
                {
                    var cons = new List<DatabaseConnection>(LoadSqlRaceConnections().Cast<DatabaseConnection>());
                    // Root paths of the reloaded entries are registered with the folder mapper
                    // before the new list is swapped in. Blank paths are skipped.
                    foreach (var connectionBase in cons.Where(s => !string.IsNullOrWhiteSpace(s.RootPath)))
                    {
                        rootPathMapper.AddRootPath(connectionBase.RootPath);
                    }
                    // The field is replaced as a whole, so a list handed out earlier keeps the old
                    // entries.
                    connections = cons;
                    return connections;
                }
            }
            return connections;
        }

        string IConnectionManager.GetDataSource(string connectionString)
        {
            return GetDataSource(connectionString);
        }

        DbEngine IConnectionManager.GetDbEngine(string connectionString)
        {
            return GetDbEngine(connectionString);
        }

        /// <summary>
        /// Only SQL Server connections get a root path here, and any other engine returns empty.
        /// The stored list is searched for an entry with the same catalog and server, ignoring
        /// case.
        /// </summary>
        public string GetRootPathForConnectionString(string connectionString)
        {
            var connectionInformation = ConnectionStringParser.GetConnectionInformation(connectionString);

            if (connectionInformation.DbEngine != DbEngine.SQLServer)
            {
                return string.Empty;
            }

            var builder = new SqlConnectionStringBuilder(connectionInformation.ConnectionString);
            lock (connectionsLock)
            {
                // Example: "Data Source=SRV1;Initial Catalog=Race" matches a stored connection
                // with ServerName "srv1" and DatabaseName "race".
                DatabaseConnection connection = connections.FirstOrDefault(connectionBase => string.Equals(connectionBase.DatabaseName, builder.InitialCatalog, StringComparison.CurrentCultureIgnoreCase) && string.Equals(connectionBase.ServerName, builder.DataSource, StringComparison.CurrentCultureIgnoreCase));

                // Without a match, a fixed default folder is returned instead of an empty string.
                return connection != null ? connection.RootPath : "C:\\SQLRace_Filestream";
            }
        }

        /// <summary>
        /// Appends to the given list in place and returns that same list.
        /// </summary>
        private IEnumerable<DatabaseConnection> AddRecordersConfiguredConnections(List<DatabaseConnection> conn)
        {
            conn.AddRange(_sqliteConfigurationService.GetSqliteRecordersConnection());
            return conn;
        }

        /// <summary>
        /// Reads the settings file, then fills in each missing root path from the database. An
        /// entry that still has none afterwards keeps an empty root path and only logs a warning.
        /// </summary>
        public IEnumerable<ConnectionBase> LoadSqlRaceConnections()
        {
            // This local list shadows the connections field, and the field is not changed here.
            var connections = ReadSqlRaceConnections();
            
            foreach (var connection in connections)
            {
                if (string.IsNullOrEmpty(connection.RootPath))
                {
                    //attempt to read from the db
                    string rootPathStoredInDb = _rootPathService.GetRootPathStoredInDb(connection.GetConnectionString());

                    if (string.IsNullOrEmpty(rootPathStoredInDb))
                    {
                        Log.Warn($"Database root path folder is empty for connection {connection}");
                    }
                    else
                    {
                        connection.SetRootPath(rootPathStoredInDb, true);
                    }
                }
            }
            //do not save these connections to the file as they are recovered dynamically.
            return AddRecordersConfiguredConnections(connections);
        }

        /// <summary>
        /// Picks the newest settings file present. V3, then V2, then V1 share the attribute-based
        /// reader, V0 uses the element-based reader, and no file at all gives an empty list.
        /// </summary>
        private List<DatabaseConnection> ReadSqlRaceConnections()
        {
            List<DatabaseConnection> connections;

            // On timeout an empty list takes the place of the file's entries. Apart from the error
            // log, callers cannot tell this from a missing file.
            if (!Monitor.TryEnter(connectionsLock, AccessConnectionFileLockTimeout))
            {
                Log.Error("Error loading the SQLRace database connection configuration file. Timed out aquiring lock.");
                return new List<DatabaseConnection>();
            }

            try
            {
                if (File.Exists(connectionManagerSettingsLocationV3))
                {
                    connections = ReadConfigurationFileV1(connectionManagerSettingsLocationV3);
                }
                else if (File.Exists(connectionManagerSettingsLocationV2))
                {
                    connections = ReadConfigurationFileV1(connectionManagerSettingsLocationV2);
                }
                else if (File.Exists(connectionManagerSettingsLocationV1))
                {
                    connections = ReadConfigurationFileV1(connectionManagerSettingsLocationV1);
                }
                else if (File.Exists(connectionManagerSettingsLocationV0))
                {
                    connections = ReadConfigurationFileV0(connectionManagerSettingsLocationV0);
                }
                else
                {
                    connections = new List<DatabaseConnection>();
                }
            }
            finally
            {
                // The lock is released in finally, so an XML load error still frees it while the
                // exception goes on to the caller.
                Monitor.Exit(connectionsLock);
            }

            return connections;
        }

        public void SaveConnections()
        {
            // The lock is taken before deleting, so if it times out the existing settings file
            // is left on disk.
            Directory.CreateDirectory(settingsFileRoot);

            if (!Monitor.TryEnter(connectionsLock, AccessConnectionFileLockTimeout))
            {
                Log.Error("Error saving the SQLRace database connection configuration file. Timed out aquiring lock.");
                return;
            }

            try
            {
                // The old file is deleted and rewritten while the lock is held.
                // SaveConfigurationFile takes the same lock again, which succeeds because this
                // thread already owns it.
                if(File.Exists(configurationSettingsFile))
                {
                    File.Delete(configurationSettingsFile);
                }

                SaveConfigurationFile(configurationSettingsFile);
            }
            finally
            {
                Monitor.Exit(connectionsLock);
            }
        }

        /// <summary>
        /// Merges by NonFriendlyIdentifier: new identifiers are added, known ones are updated in
        /// place, and any stored connection missing from the given list is dropped. If the input
        /// holds the same identifier twice, the later entry updates the one added by the earlier
        /// entry.
        /// </summary>
        public void UpdateConnectionsList(IList<DatabaseConnection> loadedConnections)
        {
            lock (connectionsLock)
            {
                foreach (DatabaseConnection databaseConnection in loadedConnections)
                {
                    string nonFriendlyIdentifier = databaseConnection.NonFriendlyIdentifier;
                    //Copy the values to existing connection or add it if it doesnt exist
                    DatabaseConnection existingConnection = connections.Find(x => x.NonFriendlyIdentifier == nonFriendlyIdentifier);
                    if (existingConnection == null)
                    {
                        connections.Add(databaseConnection);
                    }
                    else
                    {
                        // The existing object is kept and updated, so references to it that are
                        // held elsewhere stay valid.
                        existingConnection.Update(databaseConnection);
                    }
                }
                //Remove connections that dont exist anymore
                for (int i = connections.Count - 1; i >= 0; i--)
                {
                    string nonFriendlyIdentifier = connections[i].NonFriendlyIdentifier;
                    if (loadedConnections.FirstOrDefault(x => x.NonFriendlyIdentifier == nonFriendlyIdentifier) == null)
                    {
                        connections.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new data access object and queries the database on every call, with nothing
        /// cached.
        /// </summary>
        public static string GetDatabaseVersion(string connectionString)
        {
            var versionDal = DataAccessFactory.CreateVersionDal(connectionString);
            return versionDal.GetVersion();
        }

        public static string GetFileStreamType(string connectionString)
        {
            var settingsDal = DataAccessFactory.CreateSettingsDal(connectionString);
            return settingsDal.GetFileStreamType();
        }

        /// <summary>
        /// Returns the trimmed value of the first segment whose key is Data Source, or empty if
        /// there is none. A null connection string throws at Split.
        /// </summary>
        public static string GetDataSource(string connectionString)
        {
            var segments = connectionString.Split(';');
            foreach (string segment in segments)
            {
                Match match = DataSourceRegex.Match(segment);
                if (match.Success)
                    return match.Groups[1].Value.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// The first pooling segment decides the result. An unparsable value such as "yes" gives
        /// null without checking later segments, and bool.TryParse accepts "true" or "false" in any
        /// case.
        /// </summary>
        public static bool? GetPooling(string connectionString)
        {
            var segments = connectionString.Split(';');
            foreach (string segment in segments)
            {
                Match match = PoolingRegex.Match(segment);
                if (match.Success)
                {
                    var valueString = match.Groups[1].Value.Trim();

                    bool poolingBool;
                    if (bool.TryParse(valueString, out poolingBool))
                    {
                        return poolingBool;
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same first-segment rule as GetPooling for an integer: "cache size=2000" gives
        /// 2000, and "cache size=big" gives null.
        /// </summary>
        public static int? GetCacheSize(string connectionString)
        {
            var segments = connectionString.Split(';');
            foreach (string segment in segments)
            {
                Match match = CacheSizeRegex.Match(segment);
                if (match.Success)
                {
                    var valueString = match.Groups[1].Value.Trim();

                    int value;
                    if (int.TryParse(valueString, out value))
                    {
                        return value;
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetPooling, a segment whose value is not a mode name is skipped and the search
        /// continues with later segments. Names match ignoring case.
        /// </summary>
        public static SynchronizationModes? GetSsn2SyncMode(string connectionString)
        {
            var segments = connectionString.Split(';');
            foreach (string segment in segments)
            {
                Match match = Ssn2SyncModeRegex.Match(segment);
                SynchronizationModes value;
                if (match.Success && Enum.TryParse(match.Groups[1].Value.Trim(), true, out value))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same scan as GetSsn2SyncMode, but parses into the SQLite journal mode enum.
        /// </summary>
        public static SQLiteJournalModeEnum? GetSsn2JournalMode(string connectionString)
        {
            var segments = connectionString.Split(';');
            foreach (string segment in segments)
            {
                Match match = Ssn2JournalModeRegex.Match(segment);
                SQLiteJournalModeEnum value;
                if (match.Success && Enum.TryParse(match.Groups[1].Value.Trim(), true, out value))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first dbengine segment counts, and only the value "sqlite" in any case selects
        /// SQLite. A missing key or any other value gives SQL Server. Example: "DbEngine =
        /// SQLite;Data Source=a.db" yields SqLite, while "Data Source=a.db" yields SQLServer.
        /// </summary>
        public static DbEngine GetDbEngine(string connectionString)
        {
            string dbEngineText = string.Empty;
            var segments = connectionString.Split(';');
            foreach (string segment in segments)
            {
                Match match = DbEngineRegex.Match(segment);
                if (match.Success)
                {
                    dbEngineText = match.Groups[1].Value.Trim().ToLower();
                    break;
                }
            }
            if (dbEngineText == "sqlite")
                return DbEngine.SqLite;
            return DbEngine.SQLServer;
        }

        /// <summary>
        /// Chooses the check from where channel data is stored for this database version, engine
        /// and filestream type. Blob and SQL Server filestream storage need nothing more and return
        /// true. A version text that new Version cannot parse throws out of this method.
        /// </summary>
        internal static bool TestFilestreamAccess(string connectionString, string rootPath, bool checkReadOnly)
        {
            var version = new Version(GetDatabaseVersion(connectionString));
            var fileStreamType = FileStreamTypeHelper.TypeOf(GetFileStreamType(connectionString));
            var channelDataStorageLocation = CompatibilityChecker.ChannelDataStorageLocation(version, GetDbEngine(connectionString), fileStreamType);

            switch (channelDataStorageLocation)
            {
                case ChannelDataStorage.Blob:
                    return true;
                case ChannelDataStorage.SsnxFile:
                    // File-based storage needs a root path. When checkReadOnly is set, a non-blank
                    // path is enough and no files are written.
                    if(string.IsNullOrWhiteSpace(rootPath)) return false;
                    return checkReadOnly || TestMatFilestreamAccess(rootPath);
                case ChannelDataStorage.SqlServerFilestream:
                    return true; // no extra connection knowledge needed
                default:
                    throw new InvalidOperationException("Unsupported channel data storage location: " + channelDataStorageLocation);
            }
        }

        /// <summary>
        /// Round-trips the 16 bytes of a new session key through a new .ssnx file in a session
        /// folder under the root, then removes that folder. Any exception, including the one thrown
        /// on a byte mismatch, is logged at debug level and becomes false.
        /// </summary>
        internal static bool TestMatFilestreamAccess(string rootPath)
        {
            try
            {
                lock (TestConnectionLocker)
                {
                    var testSessionKey = SessionKey.NewKey();
                    var rootPathFolderMapper = ServiceLocator.GetInstance<IRootPathFolderMapperInternal>();
                    byte[] originalTestKey = ((Guid)testSessionKey).ToByteArray();
                    // The buffer has the written length, so the read fills it completely before
                    // the comparison.
                    byte[] testKey = new byte[originalTestKey.Length];
                    var sessionFolder = rootPathFolderMapper.AddSessionFolder(testSessionKey, rootPath);
                    var fileName = Guid.NewGuid() + ".ssnx";
                    var testFile = Path.Combine(sessionFolder, fileName);

                    using (var fileStreamResource = MatFileStreamResource.CreateMatFileStreamResource(testFile, AccessMode.Write, false))
                    {
                        fileStreamResource.Write(originalTestKey);
                    }
                    using (var fileStreamResource = MatFileStreamResource.CreateMatFileStreamResource(testFile, AccessMode.Read, false))
                    {
                        fileStreamResource.Read(0, testKey, 0, testKey.Length);
                    }
                    // The session folder is removed before the comparison, so a mismatch still
                    // leaves no folder behind.
                    rootPathFolderMapper.RemoveSessionFolder(testSessionKey, rootPath);
                    if (!originalTestKey.SequenceEqual(testKey))
                    {
                        throw new Exception("Error reading from MAT Filestream");
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "TestFilestreamAccess:: Error: [{0}] Found", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates a throwaway virtual session, writes five bytes through a native filestream
        /// handle, reads them back and deletes the session. The result is true when every step
        /// finishes without an exception.
        /// </summary>
        internal static bool TestSqlServerFilestreamAccess(string connectionString)
        {
            try
            {
                var dal = new BinaryDataStoreFilestreamDal(connectionString);
                // The GUID suffix gives each test its own session id, so concurrent tests do not
                // collide.
                var virtualSessionId = "ConnectionTest" + Guid.NewGuid();
                dal.Create(virtualSessionId, "test", out _, out var path);
                byte[] testKey = { 1, 2, 3, 4, 5 };
                using (var fileStreamResource = NativeFileStreamResource.CreateNativeFileStreamResource(connectionString, path, AccessMode.Write, false))
                {
                    fileStreamResource.Write(testKey, 0, testKey.Length);
                }
                var testKeyResult = new byte[5];
                using (var fileStreamResource = NativeFileStreamResource.CreateNativeFileStreamResource(connectionString, path, AccessMode.Read, false))
                {
                    fileStreamResource.Read(0, testKeyResult, 0, testKeyResult.Length);
                }
                dal.Delete(virtualSessionId);
                return true;
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "TestFilestreamAccess:: Error: [{0}] Found", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Resolves the registered IConnectionManager instead of using this instance, then queries
        /// the database for its version and read-only state. A failure there propagates to
        /// GetConnectionContext, and nothing is cached for that string.
        /// </summary>
        private static ConnectionContextBase GetConnectionContextStatic(string connectionString)
        {
            var connMan = ServiceLocator.GetInstance<IConnectionManager>();

            var dbEngine = connMan.GetDbEngine(connectionString);
            var dataSource = connMan.GetDataSource(connectionString);
            var rootPath = connMan.GetRootPathForConnectionString(connectionString);
            string dbVersion = GetDatabaseVersion(connectionString);
            bool isReadOnly = DatabaseManagerFactory.CreateDatabaseManager(dbEngine).IsDatabaseReadonly(connectionString);
            return new DatabaseConnectionContext(connectionString, dbVersion, dbEngine, dataSource, isReadOnly, rootPath);
        }

        /// <summary>
        /// Reads the oldest format, where each SqlRaceConnection holds ServerName, DatabaseName and
        /// FriendlyName child elements. Entries are read only when an ArrayOfSqlRaceConnection
        /// element exists, and all of them become SQL Server connections without a root path. A
        /// missing child element throws.
        /// </summary>
        private static List<DatabaseConnection> ReadConfigurationFileV0(string file)
        {
            var databaseConnectionList = new List<DatabaseConnection>();
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(file);

            if (xmlDocument.GetElementsByTagName("ArrayOfSqlRaceConnection").Count != 0)
            {

                var nodeConnections = xmlDocument.GetElementsByTagName("SqlRaceConnection");
                foreach (XmlElement nodeConnection in nodeConnections)
                {
                    var serverName = nodeConnection.GetElementsByTagName("ServerName")[0].InnerText;
                    var databaseName = nodeConnection.GetElementsByTagName("DatabaseName")[0].InnerText;
                    var friendlyName = nodeConnection.GetElementsByTagName("FriendlyName")[0].InnerText;

                    databaseConnectionList.Add(new SqlServerDatabaseConnection(serverName, databaseName, friendlyName));
                }
            }
            return databaseConnectionList;
        }

        /// <summary>
        /// Reads the attribute-based format shared by V1 to V3. Each element must carry ServerName,
        /// DatabaseName and FriendlyName attributes or reading throws, and entries with an empty
        /// ServerName are skipped.
        /// </summary>
        private static List<DatabaseConnection> ReadConfigurationFileV1(string file)
        {
            var databaseConnectionList = new List<DatabaseConnection>();

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(file);
            XmlNodeList nodes = xmlDocument.GetElementsByTagName("SqlRaceConnection");
            if (nodes.Count != 0)
            {
                foreach (XmlElement node in nodes)
                {
                    var serverName = node.Attributes["ServerName"].Value;
                    var databaseName = node.Attributes["DatabaseName"].Value;
                    var friendlyName = node.Attributes["FriendlyName"].Value;
                    var rootPath = string.Empty;

                    if (!string.IsNullOrEmpty(serverName))
                    {
                        // For SQLite entries the ServerName attribute holds the whole connection
                        // string, in the form SaveConfigurationFile writes.
                        var sqliteFileName = GetSqliteFileNameFromConnectionStr(serverName, out var _is_Sqlite);

                        if (_is_Sqlite)
                        {
                            // Example: ServerName "DbEngine=SQLite;Data Source=data\runs.sqlite"
                            // with no RootPath attribute gives the root path "data\Filestreams".
                            if (node.Attributes["RootPath"] != null)
                            {
                                rootPath = node.Attributes["RootPath"].Value;
                            }
                            else
                            {
                                //append default rootpath                                
                                rootPath = CreateSqliteRootPath(sqliteFileName);
                            }

                            databaseConnectionList.Add(new SqliteDatabaseConnection(serverName, databaseName, friendlyName, rootPath)
                            { IsSqlite = _is_Sqlite });

                        }
                        else
                        {
                            if (node.Attributes["RootPath"] != null)
                            {
                                rootPath = node.Attributes["RootPath"].Value;
                            }

                            databaseConnectionList.Add(new SqlServerDatabaseConnection(serverName, databaseName, friendlyName, rootPath));
                        }
                    }
                }
            }

            return databaseConnectionList;
        }


        /// <summary>
        /// Writes every listed connection as a SqlRaceConnection element with attributes under a
        /// SqlRaceConnections root, which is the format ReadConfigurationFileV1 reads back.
        /// </summary>
        private void SaveConfigurationFile(string file)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null));

            var root = xmlDocument.CreateElement("SqlRaceConnections");
            // When called from SaveConnections this lock is already held, so this reentrant
            // TryEnter succeeds at once.
            if (!Monitor.TryEnter(connectionsLock, AccessConnectionFileLockTimeout))
            {
                Log.Error("Error saving the SQLRace database connection configuration file. Timed out aquiring lock.");
                return;
            }

            try
            {
                // OfType also skips any null items in the list.
                foreach (DatabaseConnection sqlConnection in connections.OfType<DatabaseConnection>())
                {
                    var node = xmlDocument.CreateElement("SqlRaceConnection");

                    var attServerName = xmlDocument.CreateAttribute("ServerName");
                    var attDbName = xmlDocument.CreateAttribute("DatabaseName");
                    var attFriendlyName = xmlDocument.CreateAttribute("FriendlyName");
                    var rootPathAttr = xmlDocument.CreateAttribute("RootPath");

                    node.SetAttributeNode(attServerName);
                    node.SetAttributeNode(attDbName);
                    node.SetAttributeNode(attFriendlyName);
                    //serialize rootpath for sqlite


                    if (sqlConnection.IsSqlite)
                    {
                        // The ServerName attribute is rebuilt from DatabaseName with the exact
                        // "DbEngine=SQLite" segment that GetSqliteFileNameFromConnectionStr looks
                        // for, so the entry is read back as SQLite. RootPath is always written for
                        // SQLite entries.
                        var _sqliteConnectionStr = "DbEngine=SQLite;" + "Data Source=" + sqlConnection.DatabaseName + ";PRAGMA journal_mode=WAL;";
                        attServerName.Value = _sqliteConnectionStr;
                        attDbName.Value = sqlConnection.DatabaseName;
                        attFriendlyName.Value = sqlConnection.FriendlyName;
                        rootPathAttr.Value = sqlConnection.RootPath;
                        node.SetAttributeNode(rootPathAttr);
                    }
                    else
                    {
                        attServerName.Value = sqlConnection.ServerName;
                        attDbName.Value = sqlConnection.DatabaseName;
                        attFriendlyName.Value = sqlConnection.FriendlyName;

                        // A root path flagged as stored in the database is left out of the file.
                        // On the next load its absence makes LoadSqlRaceConnections fetch it from
                        // the database again.
                        if (!sqlConnection.IsDatabaseStoredRootPath)
                        {
                            rootPathAttr.Value = sqlConnection.RootPath;
                            node.SetAttributeNode(rootPathAttr);
                        }
                    }
                    root.AppendChild(node);
                }

                xmlDocument.AppendChild(root);
                xmlDocument.Save(file);
            }
            finally
            {
                Monitor.Exit(connectionsLock);
            }
        }


        public static string GetSqliteFileNameFromConnectionStr(string connectionStr, out bool isSQlite)
        {
            isSQlite = false;
            string sqLiteFileName = "";

            var settingStrings = connectionStr.Split(';');
            foreach (var connString_item in settingStrings)
            {
                if (connString_item == "DbEngine=SQLite")
                {
                    isSQlite = true;
                }
                else if (connString_item.Contains("Data Source="))
                {
                    sqLiteFileName = connString_item.Replace("Data Source=", "");

                    if (isSQlite)
                    {
                        break;
                    }
                }
            }
            return sqLiteFileName;
        }

        public static string CreateSqliteConnectionStr(string sqLiteFileName)
        {
            return "DbEngine=SQLite;" + "Data Source=" + sqLiteFileName + ";PRAGMA journal_mode=WAL;";
        }

        public static string CreateSqliteRootPath(string sqLiteFileName)
        {
            //1. sqlite file FullName = D:\Test\Filestreams\test2.sqlite
            //2. The RootPath will always be = D:\Test\Filestreams
            return Path.Combine(Path.GetDirectoryName(sqLiteFileName), SqlStreamFolderDefaultName);
        }

        /// <summary>
        /// Tests access by creating and deleting a "_probe" subfolder. A missing folder or any
        /// exception gives false.
        /// </summary>
        public static bool CanWriteToFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }
            string file = System.IO.Path.Combine(path, "_probe");
            try
            {
                // A probe left from an earlier call is deleted first. Directory.Delete throws on a
                // non-empty folder, which also ends in false.
                if (Directory.Exists(file)) { Directory.Delete(file); }
                Directory.CreateDirectory(file);
                Directory.Delete(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
