using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.ScalarData
{
    /// <summary>
    /// Scalar data definitions of a server database, each stored serialized in the ScalarDataDefinition
    /// table under the id the table generates.
    /// </summary>
    internal class SqlServerScalarDataDefinitionDal : DataAccessBase, IScalarDataDefinitionDal
    {
        public SqlServerScalarDataDefinitionDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// The generated id is written back onto the item and returned.
        /// </summary>
        public int Add(ScalarDataDefinition item, Func<ScalarDataDefinition, byte[]> serializeFunction)
        {
            // Serializing comes before the connection is opened, so a failing serializer never
            // touches the database.
            byte[] buffer = serializeFunction(item);
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
                helper.AddParameter("pDefinitionValue", ParameterDirection.Input, DbType.Binary, buffer);
                helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
                // SCOPE_IDENTITY returns a numeric value. The cast to bigint lets the scalar unbox
                // as long, and it yields only the id generated by this batch's insert.
                var id = (long)helper.ExecuteScalar(@"INSERT INTO [ScalarDataDefinition] ([SessionId], [DefinitionValue], [CreateDateTime])
                    VALUES (@pSessionId, @pDefinitionValue, @pCreateDateTime);
                    SELECT CAST(SCOPE_IDENTITY() AS bigint);", CommandType.Text);
                // The id is narrowed to int. Ids above int.MaxValue do not keep their value, for
                // example 2147483648 becomes -2147483648 in an unchecked context.
                item.Id = (int)id;
                return item.Id;
            }
        }

        public void Delete(ScalarDataDefinition item)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pScalarDataDefinitionId", ParameterDirection.Input, DbType.Int32, item.Id);
                helper.ExecuteNonQuery("DELETE FROM [ScalarDataDefinition] WHERE [ScalarDataDefinitionId] = @pScalarDataDefinitionId", CommandType.Text);
            }
        }

        /// <summary>
        /// Keyed by entity id, so a later row for the same entity replaces an earlier one.
        /// </summary>
        public IDictionary<uint, ScalarDataDefinition> GetItems(int sessionId, Func<byte[], ScalarDataDefinition> deserializeFunction)
        {
            var items = new Dictionary<uint, ScalarDataDefinition>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                // Rows are read in id order, so a later row for the same entity overwrites the
                // earlier one in the dictionary.
                using (var reader = helper.ExecuteDataReader(@"SELECT [ScalarDataDefinitionId], [DefinitionValue]
                    FROM [ScalarDataDefinition] WHERE [SessionId] = @pSessionId ORDER BY [ScalarDataDefinitionId]", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        var definition = deserializeFunction((byte[])reader[1]);
                        // The id comes from the row, not from the serialized bytes.
                        definition.Id = reader.GetInt32(0);
                        items[definition.EntityId] = definition;
                    }
                }
            }

            return items;
        }
    }
}
