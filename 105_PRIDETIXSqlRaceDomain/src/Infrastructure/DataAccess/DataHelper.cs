/*
 * Wraps one SqlConnection and one SqlCommand that every call on the instance shares. Each execute
 * method checks its text, sets CommandText, opens the connection only if it is closed, then runs
 * the command, so the connection stays open between calls until Dispose. The command starts as a
 * stored-procedure command. The overloads that take a CommandType change that setting for every
 * later call, because the stored-procedure overloads never reset it. Parameters added through
 * AddParameter also stay on the command, since nothing here clears them. Static helpers build text
 * for dynamic SQL, and BulkCopy streams a column-mapped table over the same connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    /// <summary>
    /// Call Dispose when done; it closes the shared connection and disposes the command.
    /// </summary>
    internal class DataHelper : IDisposable
    {
        public DataHelper(string connectionString)
            : this(connectionString, 0)
        { }

        /// <summary>
        /// A connectionTimeOut of 0 means "use at least DefaultConnectionTimeout" rather than "no
        /// timeout". A null or empty string throws before any connection object is created.
        /// </summary>
        public DataHelper(string connectionString, int connectionTimeOut)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            /////using connection strings
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            /////doesn't accept connection timeout in build in External CLR
            if (string.Equals(connectionString, SqlRaceDefaults.ContextConnectionString, StringComparison.OrdinalIgnoreCase))
            {
                // The context connection string is matched without regard to case and is kept
                // exactly as passed. No timeout is written into it.
                this.connectionString = connectionString;
            }
            else
            {
                // With 0 the larger of the string's own timeout and 60 wins, so a string with a 15
                // second timeout ends up at 60 and one with 90 keeps 90. Any non-zero argument,
                // such as 30, is used as given.
                builder.ConnectTimeout = connectionTimeOut == 0 ? Math.Max(builder.ConnectTimeout, DefaultConnectionTimeout) : connectionTimeOut;
                // The rebuilt string, not the caller's original, is what the connection is opened
                // with.
                this.connectionString = builder.ToString();
            }
            
            /////initialize target db connection
            connection = new SqlConnection(this.connectionString);
            /////initialize the command object
            command = connection.CreateCommand();
            // Stored procedure is the default, which the single-argument execute and reader
            // overloads rely on.
            command.CommandType = CommandType.StoredProcedure;
            // Applies 60 seconds directly, without going through the CommandTimeout setter.
            command.CommandTimeout = DefaultCommandTimeout;
        }

        #region Statics

        public const int DefaultCommandTimeout = 60;
        public const int DefaultConnectionTimeout = 60;

        #endregion

        #region Fields

        private readonly string connectionString;
        private readonly SqlCommand command;
        private readonly SqlConnection connection;

        #endregion

        #region Properties

        /// <summary>
        /// Set by Dispose so that a second Dispose call does nothing.
        /// </summary>
        private bool Disposed { get; set; }

        public int ConnectionTimeout
        {
            get
            {
                return connection.ConnectionTimeout;
            }
        }

        public string DatabaseName
        {
            get
            {
                return connection.Database;
            }
        }

        public string DataSource
        {
            get
            {
                return connection.DataSource;
            }
        }


        /// <summary>
        /// The getter reads straight from the shared command, so it reflects every change made
        /// through this property.
        /// </summary>
        public int CommandTimeout
        {
            get { return command.CommandTimeout; }
            set
            {
                //// ensure that CommandTimeout is 0(no timeout) or >=60
                command.CommandTimeout = value == 0 ? 0 : Math.Max(value, DefaultCommandTimeout);
            }
        }

        #endregion

        #region Parameters

        public DbParameterCollection Parameters
        {
            get
            {
                return command.Parameters;
            }
        }

        public DbCommand Command
        {
            get
            {
                return command;
            }
        }

        public DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type, object value)
        {
            return AddParameter(parameterName, direction, type, 0, value);
        }
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, object value)
        {
            return AddParameter(parameterName, direction, type, 0, value);
        }
        /// <summary>
        /// For Output and ReturnValue parameters the value argument is ignored, while Input and
        /// InputOutput parameters receive it. A size of 0 or less leaves the provider's default
        /// size in place.
        /// </summary>
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type, int size, object value)
        {
            SqlParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Direction = direction;
            parameter.DbType = type;

            if (parameter.Direction != ParameterDirection.ReturnValue && parameter.Direction != ParameterDirection.Output)
            {
                parameter.Value = value;
            }

            if (size > 0)
            {
                parameter.Size = size;
            }

            Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Works the same way as the DbType overload, but sets SqlDbType, which lets callers use
        /// SQL Server types that have no DbType equivalent.
        /// </summary>
        public DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, int size, object value)
        {
            SqlParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Direction = direction;
            parameter.SqlDbType = type;
            
            if (parameter.Direction != ParameterDirection.ReturnValue && parameter.Direction != ParameterDirection.Output)
            {
                parameter.Value = value;
            }

            if (size > 0)
            {
                parameter.Size = size;
            }

            Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Adds the parameter as given, with no name or direction checks, to the same collection
        /// the other overloads fill.
        /// </summary>
        public void AddParameter(DbParameter parameter)
        {
            Parameters.Add(parameter);
        }

        #endregion

        #region Execute stored procedures

        /// <summary>
        /// Runs whatever CommandType the command currently has, which is StoredProcedure unless an
        /// overload taking a CommandType changed it earlier.
        /// </summary>
        public int ExecuteNonQuery(string storedProcedure)
        {
            if (string.IsNullOrEmpty(storedProcedure))
            {
                throw new ArgumentNullException("storedProcedure");
            }
            
            command.CommandText = storedProcedure;
            OpenConnection();
            
                return command.ExecuteNonQuery();
        }

        private void RetryOnSqlTimeout(Action action, int retryCount)
        {
            try
            {
                action();
            }
            catch (SqlException)
            {
                throw;
            }
        }

        /// <summary>
        /// Only a Closed connection is opened; an already open one is reused. This lets several
        /// execute calls run over the same connection.
        /// </summary>
        private void OpenConnection()
        {
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            command.CommandText = commandText;
            command.CommandType = commandType;
            OpenConnection();

            return command.ExecuteNonQuery();
        }

        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }
            command.CommandType = commandType;
            command.CommandText = commandText;
            OpenConnection();

            return command.ExecuteScalar();
        }

        public object ExecuteScalar(string storedProcedure)
        {
            if (string.IsNullOrEmpty(storedProcedure))
            {
                throw new ArgumentNullException("storedProcedure");
            }
            command.CommandText = storedProcedure;
            OpenConnection();
            return command.ExecuteScalar();
        }

        #endregion

        #region Fetch rows

        public DbDataReader ExecuteDataReader(string storedProcedure)
        {
            return ExecuteDataReader(storedProcedure, CommandBehavior.Default);
        }

        /// <summary>
        /// If behavior includes CloseConnection, closing the reader also closes the shared
        /// connection, and the next execute call reopens it through OpenConnection.
        /// </summary>
        public DbDataReader ExecuteDataReader(string storedProcedure, CommandBehavior behavior)
        {
            if (string.IsNullOrEmpty(storedProcedure))
            {
                throw new ArgumentNullException("storedProcedure");
            }
            command.CommandText = storedProcedure;
            OpenConnection();
            return command.ExecuteReader(behavior);
        }

        /// <summary>
        /// Leaves CommandType set to commandType afterwards, which affects later stored-procedure
        /// calls on this instance.
        /// </summary>
        public SqlDataReader ExecuteDataReader(string commandText, CommandType commandType)
        {
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("commandText");
            }

            command.CommandType = commandType;
            command.CommandText = commandText;
            OpenConnection();
            return command.ExecuteReader();
        }
        #endregion


        /// <summary>
        /// Doubles each single quote, so O'Brien becomes O''Brien. Null and empty input are
        /// returned unchanged.
        /// </summary>
        public static string PrepareDynamicSqlParameterValue(string paramValue)
        {
            string paramWithFaultyCharactersRemoved = paramValue;

            if (!string.IsNullOrEmpty(paramValue))
            {
                paramWithFaultyCharactersRemoved = paramWithFaultyCharactersRemoved.Replace("'", "''");                
            }

            return paramWithFaultyCharactersRemoved;
        }

        /// <summary>
        /// Brackets are stripped before the regex runs. They fall inside the '0' to 'z' character
        /// range and would otherwise survive it.
        /// </summary>
        public static string RemoveSpecialCharacters(string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm))
            {
                return searchTerm;
            }
            /// SQL CE text database supports LIKE with [] around values, but SQL Server is doesn't 
            searchTerm = searchTerm.Replace("[", string.Empty);
            searchTerm = searchTerm.Replace("]", string.Empty);

            // Keeps only characters from '0' through 'z' in ASCII order, plus space, slash, dot,
            // hyphen and plus. Digits, letters, underscore, colon and backslash stay, while
            // characters such as * ( ) , and ' are removed. For example, "a*b (c)" becomes "ab c".
            return Regex.Replace(searchTerm, "[^0-z /.\\-\\+]", string.Empty);
        }
        
        /// <summary>
        /// Null or empty input returns an empty string. Empty entries, for example from a trailing
        /// comma, are skipped.
        /// </summary>
        public static string PrepareSqlDatesForWhereInClause(string listOfDates)
        {
            string outputList = string.Empty;

            if (!string.IsNullOrEmpty(listOfDates))
            {
                string format;
                
                string[] splittedDates = listOfDates.Split(new[] { ',' });
                for (int i = 0; i < splittedDates.Length; i++)
                {
                     string date = splittedDates[i].Trim();
                    if(!string.IsNullOrEmpty(date))
                    {
                            // The comma goes before every date except the first one written. For example "2020-01-05,
                            // 2020-02-10" gives '2020-01-05','2020-02-10'.
                            format = (outputList.Length == 0) ? "'{0}'" : ",'{0}'";
                            // Parsing uses the current culture, and an entry that cannot be parsed
                            // throws a FormatException, so nothing is returned for the whole list.
                            DateTime curDate = Convert.ToDateTime(date);
                            // Only the date part is kept, so any time component in the input is
                            // dropped.
                            outputList += string.Format(format, curDate.ToString("yyyy-MM-dd"));
                    }
                }                
            }

            return outputList;
        }

        /// <summary>
        /// Returns -1 when the parameter is not a ReturnValue parameter or its value is not a boxed
        /// int, such as null or DBNull before execution.
        /// </summary>
        public static int GetReturnValue(DbParameter databaseParameter)
        {
            if (databaseParameter.Direction == ParameterDirection.ReturnValue)
            {
                if ((databaseParameter.Value != null) && (databaseParameter.Value is int))
                {
                    return (int)databaseParameter.Value;
                }
            }
            return -1;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path does any work, because the class has no unmanaged resources of its
        /// own.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Free managed resources
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }

                if (command != null)
                {
                    command.Dispose();
                }
            }

            Disposed = true;
        }
        #endregion

        /// <summary>
        /// Returns the same value as the DataSource property.
        /// </summary>
        public string MakeServerName()
        {
            return connection.DataSource;
        }

        /// <summary>
        /// Opens the shared connection if needed and leaves it open afterwards, like the execute
        /// methods.
        /// </summary>
        public void BulkCopy<T>(string destinationTableName, ColumnMappedDataTable<T> dataTable)
        {
            OpenConnection();
            using (var copy = new SqlBulkCopy(connection)) {
                // Allows 300 seconds for the whole copy and sends rows in batches of 1000,
                // independent of CommandTimeout.
                copy.BulkCopyTimeout = 300;
                copy.BatchSize = 1000;
                // Each mapping pair is added with its key as the source column and its value as
                // the destination column.
                dataTable.ColumnMappings.ForEach(x => copy.ColumnMappings.Add(x.Key, x.Value));
                copy.DestinationTableName = destinationTableName;
                copy.WriteToServer(dataTable);
            }
        }
    }
}
