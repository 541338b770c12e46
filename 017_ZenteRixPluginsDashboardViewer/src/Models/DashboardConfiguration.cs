using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Holds the deserialized dashboard configuration, with display, options, pages, servers and
    /// Run Monitor sections that can each be null.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DashboardConfiguration : IDashboardConfiguration
    {
        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        public IDashboardDisplay Display { get; set; }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public IDashboardOptions Options { get; set; }

        /// <summary>
        /// Gets or sets the pages.
        /// </summary>
        public IEnumerable<IDashboardPage> Pages { get; set; }

        /// <summary>
        /// Gets or sets the Run Monitor.
        /// </summary>
        public IRunMonitorOptions RunMonitor { get; set; }

        /// <summary>
        /// Gets or sets the servers.
        /// </summary>
        public IEnumerable<IDashboardServer> Servers { get; set; }

        /// <summary>
        /// Saves the selected page.
        /// </summary>
        /// <param name="name">The name.</param>
        public void SaveSelectedPage(string name)
        {
            // Options must be non-null here; a configuration loaded without options throws
            // NullReferenceException.
            Options.SelectedPage = name;
        }
    }
}
