/*
 * Stores, reads and deletes binary session data items through stored procedures whose names the
 * caller supplies, using the filestream helpers of the base class. Inserts pass the caller's
 * parameters and the bytes to WriteData, which returns the new item's Guid. Reads and deletes
 * identify the item only by its Guid. Item keys are listed through a data reader, with one item
 * built per row.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
    using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

    // This class is used for internal storage of binary data items.
    internal class SqlServerBinaryDataItemsDal : FileStreamDalBase, IBinaryDataItemsDal
    {
        public SqlServerBinaryDataItemsDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        public Guid InsertSessionDataItem(string insertProcedureName, List<System.Data.Common.DbParameter> sqlParameters, byte[] data, int? additionalSelectorId)
        {
            // Cast throws InvalidCastException if any supplied parameter is not a SqlParameter.
            var parameters = sqlParameters.Cast<SqlParameter>().ToList();
            // Callers usually carry the selector in their parameter list already; it is added here
            // only when they do not.
            if (additionalSelectorId.HasValue && !parameters.Any(p => p.ParameterName.TrimStart('@') == "pAdditionalSelectorId"))
            {
                parameters.Add(new SqlParameter("pAdditionalSelectorId", additionalSelectorId.Value));
            }

            return WriteData(parameters, data, insertProcedureName);
        }

        public byte[] ReadSessionDataItem(string getProcedureName, Guid binaryGuid, int maxBytesToRead, int sessionId = int.MinValue)
        {
            List<SqlParameter> sqlParameters = CreateParameterList(binaryGuid);

            // Only the first filestream entry returned by the procedure is used.
            FilestreamInfo fileStreamInfo = GetFileStreamInfo(sqlParameters, getProcedureName).FirstOrDefault();

            if (fileStreamInfo == null)
            {
                throw new ArgumentException("No filestream available for specified session data item Guid.", "binaryGuid");
            }

            return ReadFromFileStream(fileStreamInfo.Path, maxBytesToRead);
        }

        public void DeleteItem(string deleteProcedureName, Guid binaryGuid)
        {
            List<SqlParameter> sqlParameters = CreateParameterList(binaryGuid);

            DeleteFileStream(sqlParameters, deleteProcedureName);
        }

        /// <summary>
        /// Items come back in the order the procedure returns its rows. The reader and the
        /// connection helper are both disposed before the list is returned.
        /// </summary>
        public IList<T> ReadBinaryItemKeys<T>(string getItemsProcedureName, int sessionId, Func<IDataReader, int, T> createItem, bool requireAdditionalSelector)
        {
            var items = new List<T>();
            using (var dh = new DataHelper(ConnectionContext.ConnectionString))
            {
                dh.AddParameter("pSessionId", System.Data.ParameterDirection.Input, System.Data.SqlDbType.Int, sessionId);
                dh.AddParameter("pRequireAdditionalSelector", System.Data.ParameterDirection.Input, System.Data.SqlDbType.Bit, requireAdditionalSelector);

                using (var drResult = dh.ExecuteDataReader(getItemsProcedureName))
                {
                    while (drResult.Read())
                    {
                        // The callback receives the reader positioned on the current row, together
                        // with the session id passed in.
                        T item = createItem(drResult, sessionId);
                        items.Add(item);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// A new list is built on each call, so the parameter objects are never shared between
        /// commands.
        /// </summary>
        private static List<SqlParameter> CreateParameterList(Guid binaryGuid)
        {
            return new List<SqlParameter> { new SqlParameter("pDataItemGUID", binaryGuid) };
        }
    }
}
