using System.Data.Common;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;
using PRIDETIX.SqlRace.Domain.Repositories.Items;
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// This class makes calls to the database with respect to the SessionItems.
    /// </summary>
    internal class SqlServerSessionItemsDal : SessionItemsDalBase, IItemsDal<SessionDataItem>
    {
        /// <summary>
        /// Constructor to initialise the data source and connection constring.
        /// </summary>
        /// <param name="connectionString">The connection context.</param>
        public SqlServerSessionItemsDal(ConnectionContextBase connectionString) : base(connectionString) 
        {
            InitializeProcedureNames();
        }

        /// <summary>
        /// This function will add the session items to the database.
        /// </summary>
        /// <param name="item">Session item which should be added.</param>
        public void Add(SessionDataItem item)
        {
            // Byte array values go to separate binary storage and the returned key is kept on the
            // item; every other value type is sent as a one-row table.
            if (item.Value is byte[])
            {
                IBinaryDataItemsDal binaryDataDal = GetBinaryDataDal();

                item.BinaryDataGuid = binaryDataDal.InsertSessionDataItem(InsertBinaryProcedureName, CreateParameterListToInsert(item), item.Value as byte[], null); 
            }
            else
            {
                using (var dataTable = new DataTable())
                {
                    dataTable.Columns.Add("AttributeName", typeof(string));
                    // The column type follows the runtime type of the value, so a null Value
                    // throws here.
                    dataTable.Columns.Add("AttributeValue", item.Value.GetType());

                    dataTable.Rows.Add(new object[] { item.Name, item.Value });

                    // The procedure is picked from the value's type, so the table shape and the
                    // procedure match.
                    string procedureName = GetProcedureName(item.Value);

                    using (var helper = new DataHelper(ConnectionString))
                    {
                        helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
                        helper.AddParameter(
                            "pAttributeList", ParameterDirection.Input, SqlDbType.Structured, dataTable);
                        helper.ExecuteNonQuery(procedureName);
                    }
                }
            }
        }

        private List<DbParameter> CreateParameterListToInsert(SessionDataItem item)
        {
            var parameterList = new List<DbParameter>();
            parameterList.Add(new SqlParameter("@pDataName", item.Name));
            parameterList.Add(new SqlParameter("@pSessionId", item.SessionId));
            return parameterList;
        }
        

        /// <summary>
        /// This function will delete the session item from the database.
        /// </summary>
        /// <param name="item">Session item which should be deleted from the database.</param>
        public void Add(IEnumerable<SessionDataItem> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Remove(SessionDataItem item)
        {
            // A byte array item with no binary key falls through to the plain delete procedure.
            if (item.Value is byte[] && item.BinaryDataGuid != null)
            {
                DeleteBinaryItem(item);
            }
            else
            {
                Remove(item, DeleteProcedureName, null);
            }
        }

        /// <summary>
        /// Gets a List of SessionDataItem that are declared for the specified session key.
        /// </summary>
        /// <param name="sessionId">Session Id for which the session items needs to be fetched from the database.</param>
        /// <returns>Returns a list of SessionDataItem for the session.</returns>
        public IList<SessionDataItem> GetItems(int sessionId)
        {
           // Plain items are read first, then binary items are added to the same list.
           IList<SessionDataItem> result = GetItems<SessionDataItem>(sessionId, GetItemsProcedureName, CreateItemFromReader, false);
           GetBinaryItems<SessionDataItem>(sessionId, result, CreateBinaryItemFromReader, false);
           return result;
        }

        public IList<SessionDataItem> GetItems(System.Collections.Generic.List<int> sessionIds)
        {
            // Unlike the single-session overload, binary items are not loaded here.
            return GetItems<SessionDataItem>(sessionIds, GetItemsBySessionItemsProcedureName, CreateItemFromReader, false);
        }

        /// <summary>
        /// This function created the session data to fill in the property 
        /// of the session item.
        /// </summary>
        /// <param name="reader">An Idatareader implementation which contains session data.</param>
        /// <returns><see cref="SessionDataItem"/>The session data item.</returns>
        private SessionDataItem CreateItemFromReader(IDataReader reader)
        {
            int attributeNameOrdinal = reader.GetOrdinal("AttributeName");
            int attributeValueOrdinal = reader.GetOrdinal("AttributeValue");
            int sessionIdOrdinal = reader.GetOrdinal("SessionId");

            // The value is kept as the raw reader object, so a database null arrives as DBNull,
            // not null.
            return new SessionDataItem(reader[attributeNameOrdinal].ToString(), reader[attributeValueOrdinal])
                       {
                           SessionId = (int) reader[sessionIdOrdinal]
                       };
        }

        private SessionDataItem CreateItemFromReader(IDataReader reader, int sessionId)
        {
            int attributeNameOrdinal = reader.GetOrdinal("AttributeName");
            int attributeValueOrdinal = reader.GetOrdinal("AttributeValue");

            return new SessionDataItem(reader[attributeNameOrdinal].ToString(), reader[attributeValueOrdinal])
                       {
                           SessionId = sessionId
                       };
        }

        /// <summary>
        /// Binary items carry only a key; the bytes themselves are not read here.
        /// </summary>
        private SessionDataItem CreateBinaryItemFromReader(IDataReader reader, int sessionId)
        {
            int attributeNameOrdinal = reader.GetOrdinal("AttributeName");
            int dataItemGuidOrdinal = reader.GetOrdinal("DataItemGUID");

            return new SessionDataItem(reader[attributeNameOrdinal].ToString(), sessionId, (Guid)reader[dataItemGuidOrdinal]);
        }
    }
}
