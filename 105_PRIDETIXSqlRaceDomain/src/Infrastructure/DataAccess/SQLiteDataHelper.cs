using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    /// <summary>
    /// Wraps one SQLite connection and one reusable command; every Execute call overwrites that
    /// command's text, so parameters added before a call stay on it until Reset clears them.
    /// </summary>
    internal class SQLiteDataHelper : IDataHelper, IDisposable
    {
        #region Constants and Fields

        private const int MaxDeadlockRetries = 3;

        /// <summary>
        /// SQLite result code for a locked table; it is also used as the default attempt count for
        /// RetryQueryIfLockedOrBusy.
        /// </summary>
        private const int SQLLiteLocked = 5;

        /// <summary>
        /// SQLite result code for a busy database file.
        /// </summary>
        private const int SQLLiteBusy = 6;

        // default command timeout
        public const int DefaultCommandTimeout = 60;

        // default connecion timeout
        public const int DefaultConnectionTimeout = 60;

        /// <summary>
        /// Not read anywhere in this class; callers that split large IN lists rely on it.
        /// </summary>
        public const int MaxParametersInQuery = 500;

        private readonly SQLiteCommand command;
        private readonly SQLiteConnection connection;
        private Action addArrayParameters;
        #endregion
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the DataHelper class
        /// </summary>
        /// <param name="connectionString">Connection string to the database</param>
        public SQLiteDataHelper(string connectionString, bool createIfNotExists = false) : this(connectionString, 0, createIfNotExists)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataHelper class
        /// </summary>
        /// <param name="connectionString">Connection string to the database</param>
        public SQLiteDataHelper(string connectionString, int connectionTimeOut, bool createIfNotExists = false)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            // Creates the database file before the connection string is built, so the first Open
            // does not fail on a missing file.
            if (createIfNotExists)
            {
                var dataSource = DatabaseConnectionManager.GetDataSource(connectionString);
                if (!System.IO.File.Exists(dataSource))
                {
                    var dataAccessFactory = DataAccessFactory.CreateDatabaseDal(connectionString);
                    dataAccessFactory.CreateDatabase(dataSource);
                }
            }

            // Always pooled here; pooling can still be switched off through the source connection
            // string.
            var connectionString1 = BuildPooledConnectionString(connectionString, connectionTimeOut, true);

            this.connection = new SQLiteConnection(connectionString1);
            this.command = this.connection.CreateCommand();
            this.command.CommandTimeout = DefaultCommandTimeout;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets command
        /// </summary>
        public DbCommand Command
        {
            get
            {
                return this.command;
            }
        }

        /// <summary>
        /// Gets or sets CommandTimeout
        /// </summary>
        public int CommandTimeout
        {
            get
            {
                return this.command.CommandTimeout;
            }

            set
            {
                // Zero keeps its meaning of "no timeout"; any other value is raised to at least
                // the default, so setting 10 gives 60.
                this.command.CommandTimeout = value == 0 ? 0 : Math.Max(value, DefaultCommandTimeout);
            }
        }

        /// <summary>
        /// Gets connectionTimeout
        /// </summary>
        public int ConnectionTimeout
        {
            get
            {
                return this.connection.ConnectionTimeout;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        private bool Disposed
        {
            get;
            set;
        }

        public string FileName
        {
            get
            {
                return this.connection.FileName;
            }
        }

        /// <summary>
        /// Gets the collection of parameters
        /// </summary>
        public DbParameterCollection Parameters
        {
            get
            {
                return this.command.Parameters;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A dispose method which closes open connection
        /// and sets resources to null
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal static void ClearAllPools()
        {
            SQLiteConnection.ClearAllPools();
        }

        public void AddArrayParameters<T>(IEnumerable<T> values, string paramNameRoot, int start = 1, string separator = ", ")
        {
            this.addArrayParameters = () =>
            {
                var parameters = new List<DbParameter>();
                var parameterNames = new List<string>();

                var paramNbr = start;
                foreach (var value in values)
                {
                    var paramName = string.Format("@{0}{1}", paramNameRoot, paramNbr++);
                    parameterNames.Add(paramName);
                    parameters.Add(this.command.Parameters.AddWithValue(paramName, value));
                }
                // An empty values sequence turns the placeholder into an empty string, which
                // leaves "IN ()" in the SQL.
                command.CommandText = command.CommandText.Replace("{" + paramNameRoot + "}", string.Join(separator, parameterNames));
            };
        }

        /// <summary>
        /// Add parameter to collection
        /// </summary>
        /// <param name="parameterName">Parameter name</param>
        /// <param name="direction">Parameter direction</param>
        /// <param name="type">Parameter type</param>
        /// <param name="value">Parameter value</param>
        /// <returns>New parameter</returns>
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type, object value)
        {
            return this.AddParameter(parameterName, direction, type, 0, value);
        }

        /// <summary>
        /// Add parameter to collection
        /// </summary>
        /// <param name="parameterName">Parameter name</param>
        /// <param name="direction">Parameter direction</param>
        /// <param name="type">Parameter type</param>
        /// <returns>New parameter</returns>
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type)
        {
            return this.AddParameter(parameterName, direction, type, 0, null);
        }

        /// <summary>
        /// Add parameter to collection
        /// </summary>
        /// <param name="parameterName">Parameter name</param>
        /// <param name="direction">Parameter direction</param>
        /// <param name="type">Parameter type</param>
        /// <param name="size">Parameter size</param>
        /// <param name="value">Parameter value</param>
        /// <returns>New parameter</returns>
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type, int size, object value)
        {
            var par = this.command.CreateParameter();
            par.ParameterName = parameterName;
            par.Direction = direction;
            par.DbType = type;

            // Output and return-value parameters are filled in by the provider, so any value
            // passed in for them is dropped.
            if (par.Direction != ParameterDirection.ReturnValue && par.Direction != ParameterDirection.Output)
            {
                par.Value = value;
            }

            // A size of 0 or below leaves the provider's default size in place.
            if (size > 0)
            {
                par.Size = size;
            }

            this.Parameters.Add(par);
            return par;
        }

        /// <summary>
        /// Add parameter to collection
        /// </summary>
        /// <param name="parameter">Parameter to be added</param>
        public void AddParameter(DbParameter parameter)
        {
            this.Parameters.Add(parameter);
        }

        /// <summary>
        /// Starts database transaction
        /// </summary>
        /// <returns>DbTransaction object</returns>
        public DbTransaction BeginTransaction()
        {
            var transaction = this.connection.BeginTransaction();
            // Binds the shared command to the transaction so that later Execute calls run inside
            // it.
            this.command.Transaction = transaction;
            return transaction;
        }

        /// <summary>
        /// Create a new database command
        /// </summary>
        /// <returns>A database command</returns>
        public DbCommand CreateCommand()
        {
            return this.connection.CreateCommand();
        }

        /// <summary>
        /// Creates the file.
        /// </summary>
        /// <param name="file">The file path.</param>
        public static void CreateFile(string file)
        {
            var directoryPath = System.IO.Path.GetDirectoryName(file);
            if (!System.IO.Directory.Exists(directoryPath))
            {
                System.IO.Directory.CreateDirectory(directoryPath);
            }
            SQLiteConnection.CreateFile(file);
        }

        /// <summary>
        /// Executes identified DataReader
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <returns>SQL data reader</returns>
        public DbDataReader ExecuteDataReader(string commandText)
        {
            return this.ExecuteDataReader(commandText, CommandBehavior.Default);
        }

        /// <summary>
        /// Executes identified DataReader
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <param name="behavior">Command behavior</param>
        /// <returns>SQL data reader</returns>
        public DbDataReader ExecuteDataReader(string commandText, CommandBehavior behavior)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandText = commandText;
            // Must run after CommandText is assigned, because it rewrites that text in place.
            ExecuteAddArrayParameter();
            this.OpenConnection();

            // The connection stays open while the reader is in use and closes only when the helper
            // is disposed.
            return this.command.ExecuteReader(behavior);
        }

        /// <summary>
        /// Executes identified DataReader
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <param name="commandType">Command type</param>
        /// <returns>SQL data reader</returns>
        public SQLiteDataReader ExecuteDataReader(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandType = commandType;
            this.command.CommandText = commandText;
            ExecuteAddArrayParameter();
            this.OpenConnection();

            return this.command.ExecuteReader();
        }

        public int ExecuteNonQuery(string commandText)
        {
            return ExecuteNonQuery(commandText, MaxDeadlockRetries);
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            return ExecuteNonQuery(commandText, commandType, MaxDeadlockRetries);
        }

        /// <summary>
        /// Executes identified non-query command
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <param name="commandType">Command type</param>
        /// <returns>Number of records affected</returns>
        private int ExecuteNonQuery(string commandText, CommandType commandType, int retries)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandText = commandText;
            this.command.CommandType = commandType;
            ExecuteAddArrayParameter();

            this.OpenConnection();

            return this.command.ExecuteNonQuery();
        }

        public IEnumerable<T> ExecuteQuery<T>(string commandText, object param)
        {
            return ExecuteQuery<T>(commandText, param, true);
        }

        public IEnumerable<T> ExecuteQuery<T>(string commandText, object param, bool buffered)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.OpenConnection();

            // Runs on the connection itself rather than on the shared command, so Parameters and
            // any open transaction do not apply here.
            return SqlMapper.Query<T>(this.connection, commandText, param: param, buffered: buffered);
        }

        /// <summary>
        /// Executes identified read-only command
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <param name="commandType">Command type</param>
        /// <returns>Resulted object</returns>
        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandType = commandType;
            this.command.CommandText = commandText;
            ExecuteAddArrayParameter();

            this.OpenConnection();

            return this.command.ExecuteScalar();
        }

        /// <summary>
        /// Executes identified read-only command
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <returns>Resulted object</returns>
        public object ExecuteScalar(string commandText)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandText = commandText;
            ExecuteAddArrayParameter();

            this.OpenConnection();

            return this.command.ExecuteScalar();
        }

        /// <summary>
        /// Get return value
        /// </summary>
        /// <param name="databaseParameter">Database parameter as return value</param>
        /// <returns>Return value</returns>
        public static int GetReturnValue(DbParameter databaseParameter)
        {
            if (databaseParameter.Direction == ParameterDirection.ReturnValue && databaseParameter.Value is int)
            {
                return (int)databaseParameter.Value;
            }

            // Returns -1 when the parameter is not a return value or its value is not a boxed int,
            // for example DBNull before execution.
            return -1;
        }

        /// <summary>
        /// Open connection
        /// </summary>
        public void OpenConnection()
        {
            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }
        }

        /// <summary>
        /// Swallows every SQLiteException, not only locked or busy ones. When all attempts fail it
        /// returns without throwing, and a retryCount of 0 or less never runs the action.
        /// </summary>
        public static void QueryRetry(Action actionToRepeat, int retryCount, int sleepBetweenRetryMs = 500)
        {
            for (var i = 0; i < retryCount; i++)
            {
                try
                {
                    actionToRepeat();
                    break;
                }
                catch (SQLiteException ex)
                {
                    Log.Error($"SQLite database locked while executing query. Retry count {i}", ex);
                    Thread.Sleep(sleepBetweenRetryMs);
                }
            }
        }

        /// <summary>
        /// When the last attempt fails its error is rethrown; a retryCount of 0 or less never runs
        /// the action and returns default(T).
        /// </summary>
        public static T QueryRetry<T>(Func<T> actionToRepeat, int retryCount, int sleepBetweenRetryMs = 500)
        {
            var i = 0;
            for (; i < retryCount; i++)
            {
                try
                {
                    return actionToRepeat();
                }
                catch (SQLiteException ex)
                {
                    Log.Error($"SQLite database locked while executing query. Retry count {i}", ex);
                    if (i >= retryCount - 1)
                    {
                        throw;
                    }

                    Thread.Sleep(sleepBetweenRetryMs);
                }
            }
            return default(T);
        }

        /// <summary>
        /// Retries only on locked or busy errors and rethrows any other error at once. It makes at
        /// most maxAttempts calls, default 5, with a 500 ms pause between them, so the worst case
        /// is about 2 s of sleeping before the last error is rethrown.
        /// </summary>
        public static void RetryQueryIfLockedOrBusy(Action actionToRepeat, int maxAttempts = SQLLiteLocked, int sleepBetweenRetryMs = 500)
        {
            var i = 1;
            while (true)
            {
                try
                {
                    actionToRepeat();
                    break;
                }
                catch (SQLiteException ex)
                {
                    if (ex.ErrorCode != SQLLiteLocked && ex.ErrorCode != SQLLiteBusy)
                    {
                        throw;
                    }

                    Log.Error(
                        $"SQLite database locked/busy while executing query. Attempt {i}/{maxAttempts}",
                        ex);

                    // Checked after logging, so the final failure is logged before it is rethrown.
                    if (i >= maxAttempts)
                    {
                        throw;
                    }

                    Thread.Sleep(sleepBetweenRetryMs);
                    i++;
                }
            }
        }

        public static T RetryQueryIfLockedOrBusy<T>(Func<T> functionToRepeat, int maxAttempts = SQLLiteLocked, int sleepBetweenRetryMs = 500)
        {
            var i = 1;
            T result;
            while (true)
            {
                try
                {
                    result = functionToRepeat();
                    break;
                }
                catch (SQLiteException ex)
                {
                    if (ex.ErrorCode != SQLLiteLocked && ex.ErrorCode != SQLLiteBusy)
                    {
                        throw;
                    }

                    Log.Error(
                        $"SQLite database locked/busy while executing query. Attempt {i}/{maxAttempts}",
                        ex);

                    if (i >= maxAttempts)
                    {
                        throw;
                    }

                    Thread.Sleep(sleepBetweenRetryMs);
                    i++;
                }
            }

            return result;
        }

        /// <summary>
        /// Prepares dynamic SQL parameter value to prevent SQL injection attack.
        /// This method escapes special SQL characters from parameter value
        /// </summary>
        /// <param name="paramValue">Parameter value</param>
        /// <returns>Escaped value</returns>
        public static string PrepareDynamicSqlParameterValue(string paramValue)
        {
            var escapedParam = paramValue;

            if (!string.IsNullOrEmpty(paramValue))
            {
                // Doubling single quotes suits text placed inside a '...' literal only; a null or
                // empty value is returned unchanged.
                escapedParam = escapedParam.Replace("'", "''");
            }

            return escapedParam;
        }

        /// <summary>
        /// Transform a comma separated list of dates to a string suitable for use in a Sql Where in clause
        /// </summary>
        /// <param name="listOfDates">
        /// List of dates. Each date should be in the format "dd-mm-yyyy" or "dd-Mon-yyyy". Dates should
        /// be separated with a comma.
        /// </param>
        /// <returns>A string suitable for use in a Sql Where in clause</returns>
        public static string PrepareSqlDatesForWhereInClause(string listOfDates)
        {
            var sqlText = string.Empty;

            if (string.IsNullOrEmpty(listOfDates))
            {
                return sqlText;
            }

            var dates = listOfDates.Split(',');

            for (var i = 0; i < dates.Length; i++)
            {
                var dt = dates[i].Trim();

                if (!string.IsNullOrEmpty(dt))
                {
                    // The comma goes before every date except the first one written.
                    var dateFormat = sqlText.Length == 0 ? "'{0}'" : ",'{0}'";
                    // Parsing uses the current culture and throws FormatException for text it
                    // cannot read. For example, "1-Feb-2020, 3-Mar-2020" gives
                    // '2020-02-01','2020-03-03'.
                    var testDate = Convert.ToDateTime(dt);
                    sqlText += string.Format(dateFormat, testDate.ToString("yyyy-MM-dd"));
                }
            }

            return sqlText;
        }

        public static string RemoveSpecialCharacters(string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm))
            {
                return searchTerm;
            }

            searchTerm = searchTerm.Replace("[", string.Empty);
            searchTerm = searchTerm.Replace("]", string.Empty);

            // The range 0-z also lets through the ASCII punctuation between '9' and 'a', such as
            // ':', '@', '\', '^', '_' and the backtick. Brackets are stripped first because the
            // range would otherwise keep them.
            return Regex.Replace(searchTerm, "[^0-z /.\\-\\+]", string.Empty);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns SQL connection string cleaned from invalid connection modifiers
        /// (in this case removes "provider=" modifier).
        /// </summary>
        /// <param name="connectionString">Conneciont string to be cleaned</param>
        /// <returns>Cleaned connection string</returns>
        internal static string CleanConnectionString(string connectionString)
        {
            var dataSource = Domain.DatabaseConnectionManager.GetDataSource(connectionString);
            // Keeps only the data source, so all other settings are dropped and set again in
            // BuildPooledConnectionString.
            return $"Data Source={dataSource}";
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="disposing">If false only gets called from the destructor</param>
        private void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }

            this.Disposed = true;

            if (disposing)
            {
                this.command.SafeDispose();
                if (this.connection.State != ConnectionState.Closed)
                {
                    this.connection.Close();
                }

                this.connection.SafeDispose();
            }
        }

        private void ExecuteAddArrayParameter()
        {
            if (this.addArrayParameters != null)
            {
                this.addArrayParameters();
                // Cleared so that the next call does not add the same parameters a second
                // time.
                this.addArrayParameters = null;

            }
        }

        private int ExecuteNonQuery(string commandText, int retries)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandText = commandText;
            ExecuteAddArrayParameter();

            this.OpenConnection();

            return this.command.ExecuteNonQuery();
        }

        public DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, object value)
        {
            throw new NotSupportedException();
        }

        public DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, int size, object value)
        {
            throw new NotSupportedException();
        }

        public static string BuildPooledConnectionString(string connectionString, int connectionTimeOut = 0, bool enablePooling = true)
        {
            var builder = new SQLiteConnectionStringBuilder(CleanConnectionString(connectionString));
            // A timeout of 0 means "use the larger of the builder's value and 60".
            builder.BusyTimeout = connectionTimeOut == 0 ? Math.Max(builder.BusyTimeout, DefaultConnectionTimeout) : connectionTimeOut;
            // Stores GUIDs as text rather than as binary blobs.
            builder.BinaryGUID = false;
            // The schema's foreign keys are not enforced (some reference non-unique columns); this
            // SQLite build would otherwise turn enforcement on.
            builder.ForeignKeys = false;

            // With pooling enabled, the connection string can still turn it off; it defaults to
            // on.
            builder.Pooling = enablePooling ? DatabaseConnectionManager.GetPooling(connectionString) ?? true : false;
            builder.CacheSize = DatabaseConnectionManager.GetCacheSize(connectionString) ?? 5000; // 5MB default for sqlite
            builder.Enlist = false;
            builder.SyncMode = DatabaseConnectionManager.GetSsn2SyncMode(connectionString) ?? builder.SyncMode;
            builder.JournalMode = DatabaseConnectionManager.GetSsn2JournalMode(connectionString) ?? builder.JournalMode;
            return builder.ToString();
        }

        public void BulkCopy<T>(string destinationTableName, ColumnMappedDataTable<T> dataTable)
        {
            throw new NotSupportedException();
        }

        SqlDataReader IDataHelper.ExecuteDataReader(string commandText, CommandType commandType)
        {
            throw new NotSupportedException();
        }

        public void Reset()
        {
            this.Parameters.Clear();
        }

        #endregion
    }
}
