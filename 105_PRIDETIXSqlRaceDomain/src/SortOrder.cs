/*
 * Sort direction, with Unspecified as the default value 0.
 */
namespace PRIDETIX.SqlRace.Domain
{
    public enum SortOrder
    {
        Unspecified = 0,
        Ascending = 1,
        Descending = 2
    }
}
