/*
 * Session states numbered 0 to 5; Count is 6, one past the last state.
 */
namespace PRIDETIX.SqlRace.Domain
{
    public enum SessionState
    {
        Live = 0,
        LiveNotInServer = 1,
        Historical = 2,
        Created = 3,
        Exporting = 4,
        Indexed = 5,
        Count = 6
    }
}
