using System;
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Platform.Diagnostics.AppInsights
{
    /// <summary>
    /// <see cref="ITelemetryClient"/> that records what it tracks in the program's log (no telemetry service
    /// is configured for this program).
    /// </summary>
    public sealed class TelemetryClient : ITelemetryClient
    {
        private readonly ILogger logger;

        public TelemetryClient(ILogger logger)
        {
            this.logger = logger;
        }

        public void TrackUnhandledException(Exception exception, string category)
        {
            logger.Error($"Telemetry: {category}", exception);
        }
    }
}
