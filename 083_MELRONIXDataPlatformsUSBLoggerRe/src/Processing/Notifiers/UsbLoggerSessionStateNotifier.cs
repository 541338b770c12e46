/*
 * Turns OnStart and OnStop calls into SessionStarted and SessionStopped events that carry the data
 * source and session key. It keeps no state, and a call with no subscribers does nothing.
 */
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Notifiers
{
    internal sealed class UsbLoggerSessionStateNotifier : ISessionStateNotifier, ISessionStateListener
    {
        public event EventHandler<SessionStateChangeInfo>? SessionStarted;

        public event EventHandler<SessionStateChangeInfo>? SessionStopped;

        public void OnStart(string dataSource, string sessionKey)
        {
            SessionStarted?.Invoke(this, new SessionStateChangeInfo(dataSource, sessionKey));
        }

        public void OnStop(string dataSource, string sessionKey)
        {
            SessionStopped?.Invoke(this, new SessionStateChangeInfo(dataSource, sessionKey));
        }
    }
}
