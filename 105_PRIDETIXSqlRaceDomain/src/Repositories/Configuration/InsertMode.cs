/*
 * Selects how IParameterDal writes parameters and channels: bulk insert or bulk copy.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal enum InsertMode
    {
        BulkInsert = 0,
        BulkCopy = 1
    }
}
