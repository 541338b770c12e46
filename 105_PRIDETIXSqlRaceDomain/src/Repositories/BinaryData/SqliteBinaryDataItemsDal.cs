using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    /// <summary>
    /// Binary item values of a local file, held whole in the item's row. The statements come from
    /// the item data access that owns the table; they bind @pDataItemGUID, @pSessionId,
    /// @pAdditionalSelectorId and @pAttributeValue, besides the item parameters given.
    /// </summary>
    internal class SqliteBinaryDataItemsDal : DataAccessBase, IBinaryDataItemsDal
    {
        public SqliteBinaryDataItemsDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Runs the insert statement with the given parameters, a new item guid and the value;
        /// returns the guid. A missing selector is bound as -1.
        /// </summary>
        public Guid InsertSessionDataItem(string insertProcedureName, List<DbParameter> sqlParameters, byte[] data, int? additionalSelectorId)
        {
            var guid = Guid.NewGuid();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                foreach (var parameter in sqlParameters.Where(p => p.ParameterName.TrimStart('@') != "pAdditionalSelectorId"))
                {
                    helper.AddParameter(parameter.ParameterName.TrimStart('@'), ParameterDirection.Input, parameter.DbType, parameter.Value);
                }

                helper.AddParameter("pDataItemGUID", ParameterDirection.Input, DbType.Guid, guid);
                helper.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, DbType.Int32, additionalSelectorId ?? -1);
                helper.AddParameter("pAttributeValue", ParameterDirection.Input, DbType.Binary, data);
                helper.ExecuteNonQuery(insertProcedureName);
            }

            return guid;
        }

        /// <summary>
        /// Reads at most maxBytesToRead bytes of the value; null when no row has the guid.
        /// </summary>
        public byte[] ReadSessionDataItem(string getProcedureName, Guid binaryGuid, int maxBytesToRead, int sessionId = int.MinValue)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pDataItemGUID", ParameterDirection.Input, DbType.Guid, binaryGuid);
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                var data = helper.ExecuteScalar(getProcedureName) as byte[];
                return data == null || data.Length <= maxBytesToRead ? data : data.Take(maxBytesToRead).ToArray();
            }
        }

        public void DeleteItem(string deleteProcedureName, Guid binaryGuid)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pDataItemGUID", ParameterDirection.Input, DbType.Guid, binaryGuid);
                helper.ExecuteNonQuery(deleteProcedureName);
            }
        }

        public IList<T> ReadBinaryItemKeys<T>(string getItemsProcedureName, int sessionId, Func<IDataReader, int, T> createItem, bool requireAdditionalSelector)
        {
            var items = new List<T>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                helper.AddParameter("pRequireAdditionalSelector", ParameterDirection.Input, DbType.Boolean, requireAdditionalSelector);
                using (var reader = helper.ExecuteDataReader(getItemsProcedureName))
                {
                    while (reader.Read())
                    {
                        items.Add(createItem(reader, sessionId));
                    }
                }
            }

            return items;
        }
    }
}
