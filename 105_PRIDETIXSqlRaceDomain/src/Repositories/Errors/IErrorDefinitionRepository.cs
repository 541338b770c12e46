/*
 * Extends the generic error definition item repository with a bulk Add and marks it
 * session-specific through ISessionSpecific.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Errors
{
    internal interface IErrorDefinitionRepository : IItemRepository<ErrorDefinition>, ISessionSpecific
    {
        void Add(IEnumerable<ErrorDefinition> errorDefinitions);
    }
}
