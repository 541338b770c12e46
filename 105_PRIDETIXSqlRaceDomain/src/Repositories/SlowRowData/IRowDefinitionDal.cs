/*
 * Stores row data definitions, with callers supplying the byte conversion: a serializer to Add and
 * a deserializer to GetItems, which keys its results by uint.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal interface IRowDefinitionDal
    {
        int Add(RowDataDefinition item, Func<RowDataDefinition, byte[]> serializeFunction);
        void Delete(RowDataDefinition item);
        IDictionary<uint, RowDataDefinition> GetItems(int sessionId, Func<byte[], RowDataDefinition> deserializeFunction);
        void Flush();
    }
}
