/*
 * Backward is -1 and Forward is 1, so casting a value to int gives a signed step.
 */
namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public enum ReadDirection
    {
        Backward = -1,
        Forward = 1
    }
}
