using System;
using MELRONIX.DataPlatforms.Contracts.Base;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Raises an event as the decoding of a session starts and as it stops.
    /// </summary>
    public interface ISessionStateNotifier
    {
        event EventHandler<SessionStateChangeInfo> SessionStarted;

        event EventHandler<SessionStateChangeInfo> SessionStopped;
    }
}
