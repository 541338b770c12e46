/*
 * Abstracts ADO.NET database access behind a disposable helper that holds a current DbCommand and
 * its Parameters. It runs commands as readers, non-queries, scalars, typed queries or bulk copies.
 * Overloads with a single string take a parameter named storedProcedure; the others pair
 * commandText with a CommandType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

/// <summary>
/// The data access layer abstraction.
/// </summary>
public interface IDataHelper : IDisposable
{
    DbCommand Command { get; }

    int CommandTimeout { get; set; }

    int ConnectionTimeout { get; }

    DbCommand CreateCommand();

    DbParameterCollection Parameters { get; }

    void AddParameter(DbParameter parameter);

    /// <summary>
    /// The overloads differ by SqlDbType versus the provider-neutral DbType and by an optional
    /// size; all but the DbParameter overload return the created DbParameter.
    /// </summary>
    DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, object value);

    DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type, object value);

    DbParameter AddParameter(string parameterName, ParameterDirection direction, SqlDbType type, int size, object value);

    DbParameter AddParameter(string parameterName, ParameterDirection direction, DbType type, int size, object value);

    DbTransaction BeginTransaction();

    void BulkCopy<T>(string destinationTableName, ColumnMappedDataTable<T> dataTable);

    DbDataReader ExecuteDataReader(string storedProcedure);

    /// <summary>
    /// Unlike its sibling overloads, this one returns SqlDataReader rather than DbDataReader, which
    /// ties callers to the SQL Server provider type.
    /// </summary>
    SqlDataReader ExecuteDataReader(string commandText, CommandType commandType);

    DbDataReader ExecuteDataReader(string storedProcedure, CommandBehavior behavior);

    int ExecuteNonQuery(string storedProcedure);

    int ExecuteNonQuery(string commandText, CommandType commandType);

    IEnumerable<T> ExecuteQuery<T>(string commandText, object param);

    IEnumerable<T> ExecuteQuery<T>(string commandText, object param, bool buffered);

    object ExecuteScalar(string storedProcedure);

    object ExecuteScalar(string commandText, CommandType commandType);

    void OpenConnection();

    void Reset();
}
