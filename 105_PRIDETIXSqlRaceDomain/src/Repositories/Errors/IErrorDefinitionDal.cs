/*
 * Stores error definitions one at a time or in bulk, deletes them, and lists a session's; only the
 * single Add returns an int.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Errors
{
    internal interface IErrorDefinitionDal
    {
        void Add(IEnumerable<ErrorDefinition> errorDefinitions);
        int Add(ErrorDefinition item);
        void Delete(ErrorDefinition item);
        IList<ErrorDefinition> GetItems(int sessionId);
    }
}
