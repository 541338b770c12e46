using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    /// <summary>
    /// Defaults to stored-procedure mode. The stored-procedure overloads, which take no
    /// CommandType, set that mode again, whatever type the last call left on the shared command.
    /// </summary>
    internal class SqlServerDataHelper : IDataHelper, IDisposable
    {
        #region Constants and Fields

        // sql connection
        private readonly SqlConnection connection;

        // sql command
        private readonly SqlCommand command;

        // default command timeout
        public const int DefaultCommandTimeout = 150;

        // default connecion timeout
        public const int DefaultConnectionTimeout = 60;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the DataHelper class
        /// </summary>
        /// <param name="connectionString">Connection string to the database</param>
        public SqlServerDataHelper(string connectionString) :
            this(connectionString, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataHelper class
        /// </summary>
        /// <param name="connectionString">Connection string to the database</param>
        public SqlServerDataHelper(string connectionString, int connectionTimeOut)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            var connectionStringToSqlConnection = new SqlConnectionStringBuilder(connectionString);
            // A timeout of 0 raises the builder's connect timeout to at least 60 seconds; any
            // other value is used exactly as given.
            connectionStringToSqlConnection.ConnectTimeout = connectionTimeOut == 0 ? Math.Max(connectionStringToSqlConnection.ConnectTimeout, DefaultConnectionTimeout) : connectionTimeOut;

            var pooling = ConnectionStringParser.GetPooling(connectionString);
            connectionStringToSqlConnection.Pooling = pooling;
            if (pooling)
            {
                // Raises the pool cap to 250 connections; the SqlClient default is 100.
                connectionStringToSqlConnection.MaxPoolSize = 250;
            }

            var configuredConnectionString = connectionStringToSqlConnection.ToString();

            this.connection = new SqlConnection(configuredConnectionString);
            this.command = this.connection.CreateCommand();
            this.command.CommandType = CommandType.StoredProcedure;
            this.command.CommandTimeout = DefaultCommandTimeout;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        private bool Disposed
        {
            get;
            set;
        }

        /// <summary>
        /// Gets connectionTimeout
        /// </summary>
        public int ConnectionTimeout
        {
            get { return this.connection.ConnectionTimeout; }
        }

        /// <summary>
        /// Gets database
        /// </summary>
        public string Database
        {
            get { return this.connection.Database; }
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
                // Zero means no timeout; any other value is raised to at least 150 seconds.
                this.command.CommandTimeout = value == 0 ? 0 : Math.Max(value, DefaultCommandTimeout);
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

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts database transaction
        /// </summary>
        /// <returns>DbTransaction object</returns>
        public DbTransaction BeginTransaction()
        {
            var transaction = this.connection.BeginTransaction();
            this.command.Transaction = transaction;
            return transaction;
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
        /// <param name="value">Parameter value</param>
        /// <returns>New parameter</returns>
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, object value)
        {
            return this.AddParameter(parameterName, direction, type, 0, value);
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

            if (par.Direction != ParameterDirection.ReturnValue && par.Direction != ParameterDirection.Output)
            {
                par.Value = value;
            }

            // Unlike the SQLite helper, 0 and -1 are applied too; -1 is the SqlClient size used
            // for MAX types.
            if (size >= -1)
            {
                par.Size = size;
            }

            this.Parameters.Add(par);
            return par;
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
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, int size, object value)
        {
            var par = this.command.CreateParameter();
            par.ParameterName = parameterName;
            par.Direction = direction;
            par.SqlDbType = type;

            if (par.Direction != ParameterDirection.ReturnValue && par.Direction != ParameterDirection.Output)
            {
                par.Value = value;
            }

            if (size >= -1)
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
        /// Clears all pools for connections
        /// </summary>
        public void ClearAllPools()
        {
            SqlConnection.ClearAllPools();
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
        /// Executes identified stored procedure
        /// </summary>
        /// <param name="storedProcedure">Stored procedure name</param>
        /// <returns>Number of records affected</returns>
        public int ExecuteNonQuery(string storedProcedure)
        {
            if (string.IsNullOrEmpty(storedProcedure))
            {
                throw new ArgumentNullException("storedProcedure");
            }

            // Resets the type, so a text command run earlier on this helper does not carry over.
            this.command.CommandText = storedProcedure;
            this.command.CommandType = CommandType.StoredProcedure;

            this.OpenConnection();

            return this.command.ExecuteNonQuery();
        }

        /// <summary>
        /// Executes identified non-query command
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <param name="commandType">Command type</param>
        /// <returns>Number of records affected</returns>
        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandText = commandText;
            this.command.CommandType = commandType;

            this.OpenConnection();

            return this.command.ExecuteNonQuery();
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

            this.OpenConnection();

            return this.command.ExecuteScalar();
        }

        /// <summary>
        /// Executes identified read-only command
        /// </summary>
        /// <param name="storedProcedure">Stored procedure name</param>
        /// <returns>Resulted object</returns>
        public object ExecuteScalar(string storedProcedure)
        {
            if (string.IsNullOrEmpty(storedProcedure))
            {
                throw new ArgumentNullException("storedProcedure");
            }

            this.command.CommandText = storedProcedure;
            this.command.CommandType = CommandType.StoredProcedure;

            this.OpenConnection();

            return this.command.ExecuteScalar();
        }

        /// <summary>
        /// Executes identified DataReader
        /// </summary>
        /// <param name="storedProcedure">Stored procedure name</param>
        /// <returns>SQL data reader</returns>
        public DbDataReader ExecuteDataReader(string storedProcedure)
        {
            return this.ExecuteDataReader(storedProcedure, CommandBehavior.Default);
        }

        /// <summary>
        /// Executes identified DataReader
        /// </summary>
        /// <param name="storedProcedure">Stored procedure name</param>
        /// <param name="behavior">Command behavior</param>
        /// <returns>SQL data reader</returns>
        public DbDataReader ExecuteDataReader(string storedProcedure, CommandBehavior behavior)
        {
            if (string.IsNullOrEmpty(storedProcedure))
            {
                throw new ArgumentNullException("storedProcedure");
            }

            this.command.CommandText = storedProcedure;
            // Resets the type explicitly, so this overload works even after a text command was
            // run.
            this.command.CommandType = CommandType.StoredProcedure;

            this.OpenConnection();

            return this.command.ExecuteReader(behavior);
        }

        /// <summary>
        /// Executes identified DataReader
        /// </summary>
        /// <param name="commandText">Command text to be executed</param>
        /// <param name="commandType">Command type</param>
        /// <returns>SQL data reader</returns>
        public SqlDataReader ExecuteDataReader(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            this.command.CommandType = commandType;
            this.command.CommandText = commandText;

            this.OpenConnection();

            return this.command.ExecuteReader();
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
                escapedParam = escapedParam.Replace("'", "''");
            }

            return escapedParam;
        }

        public static string RemoveSpecialCharacters(string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm))
            {
                return searchTerm;
            }

            searchTerm = searchTerm.Replace("[", string.Empty);
            searchTerm = searchTerm.Replace("]", string.Empty);

            return Regex.Replace(searchTerm, "[^0-z /.\\-\\+]", string.Empty);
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
                    var dateFormat = sqlText.Length == 0 ? "'{0}'" : ",'{0}'";
                    var testDate = Convert.ToDateTime(dt);
                    sqlText += string.Format(dateFormat, testDate.ToString("yyyy-MM-dd"));
                }
            }

            return sqlText;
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

            return -1;
        }

        /// <summary>
        /// A dispose method which closes open connection
        /// and sets resources to null
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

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

        public void BulkCopy<T>(string destinationTableName, ColumnMappedDataTable<T> dataTable)
        {
            this.OpenConnection();

            // TableLock holds a table-level lock for the whole load. Passing the command's
            // transaction keeps the copy inside any transaction opened by BeginTransaction.
            using (var bulkCopy = new SqlBulkCopy(
                this.connection,
                SqlBulkCopyOptions.FireTriggers | SqlBulkCopyOptions.TableLock,
                this.command.Transaction))
            {
                // Allows 300 seconds in total, with rows sent in batches of 1000.
                bulkCopy.BulkCopyTimeout = 300;
                bulkCopy.BatchSize = 1000;
                
                dataTable.ColumnMappings.ForEach(x => bulkCopy.ColumnMappings.Add(x.Key, x.Value));
                bulkCopy.DestinationTableName = destinationTableName;

                bulkCopy.WriteToServer(dataTable);
            }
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

            return SqlMapper.Query<T>(this.connection, commandText, param: param, transaction: this.command.Transaction, buffered: buffered);
        }

        public void Reset()
        {
            this.Parameters.Clear();
        }

        #endregion
    }
}
