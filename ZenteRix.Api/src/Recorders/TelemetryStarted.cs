using SELNEVO.Core;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Telemetry started arriving in the session with the key.
    /// </summary>
    public sealed class TelemetryStarted : SignalBase<SessionKey>
    {
        public TelemetryStarted(SessionKey sessionKey)
            : base(sessionKey)
        {
        }
    }
}
