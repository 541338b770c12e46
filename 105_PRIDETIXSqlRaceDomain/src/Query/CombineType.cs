/*
 * Lists the two combine modes, AND and OR.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    public enum CombineType
    {
        AND,
        OR
    }
}
