/*
 * Per-session repository of scalar data definitions: add, remove, and read all of a session's
 * definitions keyed by uint.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.ScalarData
{
    internal interface IScalarDataDefinitionRepository : ISessionSpecific
    {
        void Add(ScalarDataDefinition item);
        void Remove(ScalarDataDefinition item);
        IDictionary<uint, ScalarDataDefinition> GetBySessionId(int sessionId);
    }
}
