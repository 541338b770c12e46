/*
 * Declares ApplicationGroup persistence for a configuration set id. Both reads also output the
 * flat list of all ParameterGroup items, and ReadItems works from a DbDataReader.
 */
using System.Collections.Generic;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IGroupDal
    {
        void Add(int id, IEnumerable<ApplicationGroup> items, IDataHelper dataHelper);

        List<ApplicationGroup> GetItems(int id, out List<ParameterGroup> allParameterGroups);

        List<ApplicationGroup> ReadItems(DbDataReader reader, int configurationSetId, out List<ParameterGroup> allParameterGroups);
    }
}
