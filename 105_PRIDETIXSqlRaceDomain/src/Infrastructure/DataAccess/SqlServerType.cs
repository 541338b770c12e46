namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

/// <summary>
/// Unknown stays at 0 as the default; the other values are set explicitly and must keep their
/// numbers.
/// </summary>
enum SqlServerType
{
    Unknown, // this should be the default value and never be set
    Standard = 2,
    Enterprise = 3,
    Express = 4
}
