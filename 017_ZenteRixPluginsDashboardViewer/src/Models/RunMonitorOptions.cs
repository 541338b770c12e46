using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Run Monitor connection settings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("RunMonitor ({IPAddress}:{Port})")]
    internal class RunMonitorOptions : IRunMonitorOptions
    {
        /// <summary>
        /// Gets or sets the driver parameter.
        /// </summary>
        public string DriverParameter { get; set; }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets status active driver icon index.
        /// </summary>
        public int StatusActiveIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status inactive icon index.
        /// </summary>
        public int StatusInactiveIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status overdue session icon index.
        /// </summary>
        public int StatusOverdueSessionIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status missing session icon index.
        /// </summary>
        public int StatusMissingSessionIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status not evaluated icon index.
        /// </summary>
        public int StatusNotEvaluatedIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status parameter.
        /// </summary>
        public string StatusParameter { get; set; }

        /// <summary>
        /// Gets or sets the status pending session icon index.
        /// </summary>
        public int StatusPendingSessionIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status session time out of sync icon index.
        /// </summary>
        public int StatusSessionTimeOutOfSyncIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the status unknown position icon index.
        /// </summary>
        public int StatusUnknownPositionIconIndex { get; set; }

        /// <summary>
        /// Gets or sets the car parameter.
        /// </summary>
        public string CarParameter { get; set; }
    }
}
