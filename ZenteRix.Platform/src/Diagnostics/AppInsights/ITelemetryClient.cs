using System;

namespace ZenteRix.Platform.Diagnostics.AppInsights
{
    /// <summary>
    /// Reports the program's usage and failures.
    /// </summary>
    public interface ITelemetryClient
    {
        void TrackUnhandledException(Exception exception, string category);
    }
}
