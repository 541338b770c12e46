/*
 * Reads a single version value and returns it as a string.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

internal interface IVersionDal
{
    string GetVersion();
}
