/*
 * Two event severities: Error is 0 and Info is 1.
 */
namespace PRIDETIX.SqlRace.Domain
{
    public enum SQLRaceEventType
    {
        Error = 0,
        Info = 1
    }
}
