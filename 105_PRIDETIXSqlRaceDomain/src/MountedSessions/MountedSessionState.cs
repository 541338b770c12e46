/*
 * Lists mounted session states, with the explicit values 0, 1, 2 and 4.
 */
namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public enum MountedSessionState
    {
        Unknown = 0,
        Empty = 1,
        Open = 2,
        Closed = 4
    }

}
