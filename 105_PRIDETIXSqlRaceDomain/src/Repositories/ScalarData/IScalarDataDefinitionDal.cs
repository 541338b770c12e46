/*
 * Persists scalar data definitions through serialize and deserialize functions supplied by the
 * caller, so storage deals only in bytes. Reads return the definitions keyed by uint.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.ScalarData
{
    internal interface IScalarDataDefinitionDal
    {
        int Add(ScalarDataDefinition item, Func<ScalarDataDefinition, byte[]> serializeFunction);
        void Delete(ScalarDataDefinition item);
        IDictionary<uint, ScalarDataDefinition> GetItems(int sessionId, Func<byte[], ScalarDataDefinition> deserializeFunction);
    }
}
