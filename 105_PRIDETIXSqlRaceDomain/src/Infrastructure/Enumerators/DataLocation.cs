/*
 * Where data lives, in memory or in storage; IPartBase reports this through DataLocation.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

internal enum DataLocation
{
    DataInMemory,
    DataInStorage
}
