/*
 * Session-specific front for row data definitions; unlike the DAL, Add and Remove take no
 * serializer, and lookups return definitions keyed by uint.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal interface IRowDefinitionRepository : ISessionSpecific
    {       
        void Add(RowDataDefinition item);
        void Remove(RowDataDefinition item);
        IDictionary<uint, RowDataDefinition> GetBySessionId(int sessionId);
        void Flush();
    }
}
