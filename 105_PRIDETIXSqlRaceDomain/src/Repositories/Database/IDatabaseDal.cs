/*
 * Creates a database from a file path and supplies the IDataHelper used for data access.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    internal interface IDatabaseDal
    {
        void CreateDatabase(string file);
        IDataHelper GetDataHelper();
    }
}
