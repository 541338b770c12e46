/*
 * Stores, deletes and loads row data definitions for a session through SQL Server, leaving
 * serialization to delegates the caller passes in. Each method opens its own SqlServerDataHelper
 * from the context's connection string and disposes it before returning, so no connection is held
 * between calls. Add writes the serialized bytes and copies the generated identifier back onto the
 * item. GetItems reverses this, deserializing each stored buffer and restoring its identifier from
 * the row.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal class SqlServerRowDefinitionDal : DataAccessBase, IRowDefinitionDal
    {
        private readonly ConnectionContextBase connectionContext;

        public SqlServerRowDefinitionDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
            this.connectionContext = connectionContext;
        }

        /// <summary>
        /// Mutates the item: its Id is replaced with the value that prc_RowDataDefinitionInsert
        /// returns through the output parameter, and that same value is returned.
        /// </summary>
        public int Add(RowDataDefinition item, Func<RowDataDefinition, byte[]> serializeFunction)
        {
            byte[] buffer = serializeFunction(item);

            using (var helper = new SqlServerDataHelper(connectionContext.ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
                helper.AddParameter("pDefinitionValue", ParameterDirection.Input, SqlDbType.VarBinary, buffer);
                var outputParam = helper.AddParameter("pRowDataDefinitionId", ParameterDirection.Output, SqlDbType.Int, 32, 0);

                helper.ExecuteNonQuery("prc_RowDataDefinitionInsert");
                item.Id = (int)outputParam.Value;

                return item.Id;
            }
        }

        public void Delete(RowDataDefinition item)
        {
            using (var helper = new SqlServerDataHelper(connectionContext.ConnectionString))
            {
                helper.AddParameter("pRowDataDefinitionId", ParameterDirection.Input, SqlDbType.Int, item.Id);
                helper.ExecuteNonQuery("prc_RowDataDefinitionDelete");
            }
        }

        /// <summary>
        /// Returns an empty dictionary when the session has no rows.
        /// </summary>
        public IDictionary<uint, RowDataDefinition> GetItems(int sessionId, Func<byte[], RowDataDefinition> deserializeFunction)
        {
            IDictionary<uint, RowDataDefinition> items = new Dictionary<uint, RowDataDefinition>();

            using (var helper = new SqlServerDataHelper(connectionContext.ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (var reader = helper.ExecuteDataReader("prc_RowDataDefinitionBySessionGet"))
                {
                    var indexRowDataDefinitionId = reader.GetOrdinal("RowDataDefinitionId");
                    var indexDefinitionValue = reader.GetOrdinal("DefinitionValue");

                    while (reader.Read())
                    {
                        byte[] buffer = (byte[])reader[indexDefinitionValue];
                        var tmp = deserializeFunction(buffer);
                        // The Id comes from the row's RowDataDefinitionId column and overrides
                        // whatever Id the deserialized bytes carried.
                        tmp.Id = (int)reader[indexRowDataDefinitionId];
                        // Keyed by EntityId, so a later row with the same EntityId replaces an
                        // earlier one.
                        items[tmp.EntityId] = tmp;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Nothing is buffered here, because each Add and Delete has already run against the
        /// database.
        /// </summary>
        public void Flush()
        {}
    }
}
