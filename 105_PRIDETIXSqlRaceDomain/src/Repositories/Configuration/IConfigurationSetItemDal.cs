/*
 * Declares generic item persistence for a configuration set id. Items are added with an
 * InsertMode, optionally through an IDataHelper, and read by id or from a DbDataReader for a
 * database version.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IConfigurationSetItemDal<T>
    {
        void Add(int id, InsertMode insertMode, IEnumerable<T> items);
        void Add(int id, InsertMode insertMode, IEnumerable<T> items, IDataHelper dataHelper);

        List<T> GetItems(int id);

        List<T> ReadItems(DbDataReader reader, System.Version dbVersion);
    }
}
