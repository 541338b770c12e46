/*
 * Implements IRowDefinitionRepository with no storage. Add, Remove and Flush return at once, and
 * GetBySessionId returns a new empty dictionary on each call, so a caller that fills it does not
 * change later results.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal sealed class DummyRowDefinitionRepository : IRowDefinitionRepository
    {
        public void Add(RowDataDefinition item)
        {
        }

        public void Remove(RowDataDefinition item)
        {
        }

        public IDictionary<uint, RowDataDefinition> GetBySessionId(int sessionId)
        {
            return new Dictionary<uint, RowDataDefinition>();
        }

        public void Flush()
        {
        }
    }
}
