/*
 * Declares stored-procedure based access to binary session items. The procedure name is passed
 * with each call to insert, read, delete or list item keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.BinaryData
{
    internal interface IBinaryDataItemsDal
    {
        Guid InsertSessionDataItem(
            string insertProcedureName,
            List<DbParameter> sqlParameters,
            byte[] data,
            int? additionalSelectorId);

        byte[] ReadSessionDataItem(
            string getProcedureName,
            Guid binaryGuid,
            int maxBytesToRead, int sessionId = int.MinValue);

        void DeleteItem(
            string deleteProcedureName,
            Guid binaryGuid);

        /// <summary>
        /// The caller's createItem builds each item from the IDataReader and an int.
        /// </summary>
        IList<T> ReadBinaryItemKeys<T>(
            string getItemsProcedureName,
            int sessionId,
            Func<IDataReader, int, T> createItem,
            bool requireAdditionalSelector);
    }
}
