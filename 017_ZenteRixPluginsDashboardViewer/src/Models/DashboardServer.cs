using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models a dashboard server.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("{Name}({UniqueName}) ({IPAddress}:{Port})")]
    internal class DashboardServer : IDashboardServer
    {
        /// <summary>
        /// Gets or sets whether or not this is the default server.
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the unique name of the server.
        /// </summary>
        public string UniqueName { get; set; }
    }
}
