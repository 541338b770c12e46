/*
 * Acts as a row definition repository that keeps nothing: additions and removals are ignored,
 * flushing does nothing, and lookups always return a fresh empty dictionary.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal sealed class TransientRowDefinitionRepository : IRowDefinitionRepository, ISessionSpecific
    {
        public void Add(RowDataDefinition item)
        {}
        public void Remove(RowDataDefinition item)
        {}
        public IDictionary<uint, RowDataDefinition> GetBySessionId(int sessionId)
        {
            return new Dictionary<uint, RowDataDefinition>(0);
        }
        public void Flush()
        {}
    }
}
