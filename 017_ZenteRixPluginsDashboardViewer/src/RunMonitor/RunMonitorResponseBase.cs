using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    /// <summary>
    /// Base class for all responses from the Run Monitor web server.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class RunMonitorResponseBase : IRunMonitorResponse
    {
        /// <summary>
        /// Gets or sets the error code. Zero (0) indicates OK and no error.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error message. This may be null, so callers should
        /// check ErrorCode first which will always be non-zero if there is an error (the HTTP status code).
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
