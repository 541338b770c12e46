/*
 * Stores and loads lap data items in SQL Server through the session attribute procedures that
 * SessionItemsDalBase names, with the lap number passed as the additional selector id. Byte-array
 * values take a separate path through the binary data DAL, and loading merges attribute rows and
 * binary rows into one list.
 */
using System.Data.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// This class is used for accessing <see cref="LapDataItem"/> info in the database.
    /// </summary>
    internal class SqlServerLapItemsDal : SessionItemsDalBase, IItemsDal<LapDataItem>    
    {
        /// <summary>
        /// InitializeProcedureNames must run here, before any Add, Remove or GetItems call, because
        /// they all read the procedure names it sets.
        /// </summary>
        public SqlServerLapItemsDal(ConnectionContextBase connectionContext) : base(connectionContext)
        {
            InitializeProcedureNames();
        }

        public void Add(LapDataItem item)
        {
            // Binary values are not sent in the table parameter; the GUID returned by the insert
            // is stored on the item so that Remove can delete the binary row later.
            if (item.Value is byte[])
            {
                var binaryDal = GetBinaryDataDal();
                item.BinaryDataGuid = binaryDal.InsertSessionDataItem(InsertBinaryProcedureName, CreateParameterListToInsert(item), item.Value as byte[], null);
                return;
            }

            using (var dataTable = new DataTable())
            {
                dataTable.Columns.Add("AttributeName", typeof(string));
                // The value column takes the value's runtime type, so the one-row table carries a
                // typed value that matches the procedure chosen from that value below.
                dataTable.Columns.Add("AttributeValue", item.Value.GetType());

                // Add new record with individual field values
                dataTable.Rows.Add(new object[]{item.Name, item.Value});

                var procedureName = GetProcedureName(item.Value);

                using (var dataHelper = new DataHelper(ConnectionString))
                {
                    dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
                    // The lap number goes in as the additional selector id, which
                    // CreateItemFromReader reads back as the lap number.
                    dataHelper.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, SqlDbType.Int, item.LapNumber);
                    dataHelper.AddParameter("pAttributeList", ParameterDirection.Input, SqlDbType.Structured, dataTable);

                    dataHelper.ExecuteNonQuery(procedureName);
                }
            }
        }

        private List<DbParameter> CreateParameterListToInsert(LapDataItem item)
        {
            return new List<DbParameter>
                    {
                        new SqlParameter("@pDataName", item.Name),
                        new SqlParameter("@pSessionId", item.SessionId),
                        new SqlParameter("@pAdditionalSelectorId", item.LapNumber)
                    };
        }

        public void Add(IEnumerable<LapDataItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Remove(LapDataItem item)
        {
            // A byte-array item with no BinaryDataGuid falls through to the ordinary attribute
            // delete.
            if (item.Value is byte[])
            {
                if (item.BinaryDataGuid != null)
                {
                    DeleteBinaryItem(item);
                    return;
                }
            }
            Remove(item, DeleteProcedureName, item.LapNumber);
        }

        public IList<LapDataItem> GetItems(int sessionId)
        {
            var list = GetItems<LapDataItem>(sessionId, GetItemsProcedureName, CreateItemFromReader, true);
            // Binary rows are appended to the same list, so the result holds both kinds of item.
            GetBinaryItems(sessionId, list, CreateBinaryItemFromReader, true);
            return list;
        }

        public IList<LapDataItem> GetItems(List<int> sessionIds)
        {
            // Loading lap items for several sessions at once is not supported by this class.
            throw new NotSupportedException();
        }

        private LapDataItem CreateItemFromReader(IDataReader reader, int sessionId)
        {
            var colName = reader.GetOrdinal("AttributeName");
            var colValue = reader.GetOrdinal("AttributeValue");
            var colAdditionalId = reader.GetOrdinal("AdditionalSelectorId");

            // The boxed int must be unboxed as int before it is narrowed, because unboxing it
            // straight to short would throw InvalidCastException.
            var lapNumber = (short) (int) reader[colAdditionalId];

            return new LapDataItem(lapNumber, reader[colName].ToString(), reader[colValue]) { SessionId = sessionId };
        }

        private LapDataItem CreateBinaryItemFromReader(IDataReader reader, int sessionId)
        {
            var colName = reader.GetOrdinal("AttributeName");
            var colValue = reader.GetOrdinal("DataItemGUID");
            var colAdditionalId = reader.GetOrdinal("AdditionalSelectorId");

            var lapNumber = (short) (int) reader[colAdditionalId];

            // Only the GUID of the stored binary data is read here, not the bytes themselves.
            return new LapDataItem(lapNumber, reader[colName].ToString(), sessionId, (Guid) reader[colValue]);
        }
    }
}
