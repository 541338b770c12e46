/*
 * Maps RTA session states to mounted-session states: NONE becomes Empty, LIVE becomes Open and
 * STOPPED becomes Closed. Any other value gives Unknown instead of throwing.
 */
using SELNEVO.RTA.Model;

namespace PRIDETIX.SqlRace.RTA.Extensions;

internal static class StateExtensions
{
    public static Domain.MountedSessions.MountedSessionState ToMountedSessionState(this SessionState rtaState)
    {
        switch (rtaState)
        {
            case SessionState.NONE:
                return Domain.MountedSessions.MountedSessionState.Empty;
            case SessionState.LIVE:
                return Domain.MountedSessions.MountedSessionState.Open;
            case SessionState.STOPPED:
                return Domain.MountedSessions.MountedSessionState.Closed;
            default:
                return Domain.MountedSessions.MountedSessionState.Unknown;
        }
    }
}
